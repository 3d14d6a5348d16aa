/*
 * Newtonsoft.Json carrier whose six properties bind to same-named JSON keys.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class ColisageJson
    {
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("ProdOrigKey")]
        public int ProdOrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }

        /// <summary>
        /// A double, so fractional values survive deserialization; if the key is absent, it stays
        /// 0.
        /// </summary>
        [JsonProperty("Facteur")]
        public double Facteur { get; set; }

        /// <summary>
        /// If the key is absent, this stays false.
        /// </summary>
        [JsonProperty("IsDefault")]
        public bool IsDefault { get; set; }
    }
}
