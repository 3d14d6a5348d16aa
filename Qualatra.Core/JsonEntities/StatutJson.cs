/*
 * Newtonsoft.Json mapping for an OrigKey, Code and Label record, the same keys as SousFamilleJson
 * without ParentId.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class StatutJson
	{ 
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }
    }
}
