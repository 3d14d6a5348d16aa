/*
 * Newtonsoft.Json mapping for a flat record of identity, contact, position and balance fields.
 * Every key is lowercase and matches its property name exactly, and the class has no logic of its
 * own.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class TiersJson
	{
        [JsonProperty("origkey")]
        public int origkey { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("nom")]
        public string nom { get; set; }

        [JsonProperty("adresse")]
        public string adresse { get; set; }

        [JsonProperty("type")]
        public int type { get; set; }

        [JsonProperty("tel")]
        public string tel { get; set; }

        [JsonProperty("fax")]
        public string fax { get; set; }

        /// <summary>
        /// Latitude and longitude are strings here, so any numeric parsing, including its
        /// culture-dependent decimal separator, is left to whoever reads this object.
        /// </summary>
        [JsonProperty("latitude")]
        public string latitude { get; set; }

        [JsonProperty("longitude")]
        public string longitude { get; set; }

        [JsonProperty("special")]
        public string special { get; set; }

        [JsonProperty("tarifid")]
        public int tarifid { get; set; }

        /// <summary>
        /// The balances use decimal, which keeps base-ten amounts such as 0.10 exact, unlike the
        /// double rate in TaxeJson.
        /// </summary>
        [JsonProperty("solde")]
        public decimal solde { get; set; }

        [JsonProperty("soldemax")]
        public decimal soldemax { get; set; }

        [JsonProperty("soldeinit")]
        public decimal soldeinit { get; set; }

        [JsonProperty("regionkey")]
        public int regionkey { get; set; }
    }
}
