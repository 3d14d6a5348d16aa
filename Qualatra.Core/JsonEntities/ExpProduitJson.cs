/*
 * Holds one product record as a flat set of properties that Newtonsoft.Json fills or writes. Each
 * JsonProperty attribute fixes the exact key used, and the class has no logic or shared state.
 */
namespace Qualatra.Core.JsonEntities
{
    using Newtonsoft.Json;

    public class ExpProduitJson
    {
        [JsonProperty("origkey")]
        public int origkey { get; set; }

        [JsonProperty("ScomPekey")]
        public int ScomPekey { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("reference")]
        public string reference { get; set; }

        [JsonProperty("codebarre")]
        public string codebarre { get; set; }

        [JsonProperty("design")]
        public string design { get; set; }

        [JsonProperty("tvaKey")]
        public int tvaKey { get; set; }

        /// <summary>
        /// Money fields use decimal, so JSON numbers are read without binary rounding, and a
        /// missing key leaves 0.
        /// </summary>
        [JsonProperty("pvmin")]
        public decimal pvmin { get; set; }

        [JsonProperty("pvmax")]
        public decimal pvmax { get; set; }

        [JsonProperty("pmp")]
        public decimal pmp { get; set; }

        [JsonProperty("pv1")]
        public decimal pv1 { get; set; }

        [JsonProperty("pv2")]
        public decimal pv2 { get; set; }

        [JsonProperty("pv3")]
        public decimal pv3 { get; set; }

        [JsonProperty("pv4")]
        public decimal pv4 { get; set; }

        [JsonProperty("pv5")]
        public decimal pv5 { get; set; }

        [JsonProperty("emplKey")]
        public int emplKey { get; set; }

        [JsonProperty("famkey")]
        public int famkey { get; set; }

        /// <summary>
        /// This is the only nullable key in this class, so JSON null is accepted here, while null
        /// for any plain int property makes deserialization throw.
        /// </summary>
        [JsonProperty("sousfamkey")]
        public int? sousfamkey { get; set; }

        [JsonProperty("marquekey")]
        public int marquekey { get; set; }

        [JsonProperty("statutkey")]
        public int statutkey { get; set; }

        /// <summary>
        /// Unlike its neighbours, this key starts with a capital letter, and serialization writes
        /// it exactly as given.
        /// </summary>
        [JsonProperty("Ordre")]
        public int Ordre { get; set; }

        [JsonProperty("photo")]
        public string photo { get; set; }
    }
}
