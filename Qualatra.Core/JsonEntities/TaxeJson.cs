/*
 * Newtonsoft.Json mapping for a tax entry with key, label and rate; the rate is a double, so
 * fractional rates are kept.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class TaxeJson
	{
        [JsonProperty("TvaOrigKey")]
        public int TvaOrigKey { get; set; }

        [JsonProperty("TvaLabel")]
        public string TvaLabel { get; set; }

        [JsonProperty("TvaTaux")]
        public double TvaTaux { get; set; }
    }
}
