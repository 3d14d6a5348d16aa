/*
 * Newtonsoft.Json carrier binding OrigKey, Code and Label to same-named JSON keys.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class EmplacementJson
    {
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }
    }
}
