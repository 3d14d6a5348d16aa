/*
 * Maps one record of identity, contact and location fields to and from JSON through
 * Newtonsoft.Json, with no behaviour of its own.
 */
namespace Qualatra.Core.JsonEntities
{
    using Newtonsoft.Json;

    public class ExpTiersJson
    {
        [JsonProperty("TiersScomPeKey")]
        public int TiersScomPeKey { get; set; }

        [JsonProperty("TiersKey")]
        public int TiersKey { get; set; }

        [JsonProperty("TiersCode")]
        public string TiersCode { get; set; }

        [JsonProperty("TiersNom")]
        public string TiersNom { get; set; }

        [JsonProperty("TiersAdresse")]
        public string TiersAdresse { get; set; }

        [JsonProperty("TiersTypeKey")]
        public int TiersTypeKey { get; set; }

        [JsonProperty("TiersTel")]
        public string TiersTel { get; set; }
        
        [JsonProperty("TiersFax")]
        public string TiersFax { get; set; }

        /// <summary>
        /// The coordinates stay strings, so the text is passed through unparsed and any number
        /// format is accepted.
        /// </summary>
        [JsonProperty("TiersLatitude")]
        public string TiersLatitude { get; set; }
        
        [JsonProperty("TiersLongitude")]
        public string TiersLongitude { get; set; }

        /// <summary>
        /// A missing key deserializes as false, and JSON null makes deserialization throw.
        /// </summary>
        [JsonProperty("TiersSpecial")]
        public bool TiersSpecial { get; set; }

        [JsonProperty("VendeurKey")]
        public int VendeurKey { get; set; }
    }
}
