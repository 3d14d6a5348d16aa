/*
 * Newtonsoft.Json mapping for a coded, labelled record carrying its own OrigKey and an integer
 * ParentId; absent keys leave both ints at 0.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class SousFamilleJson
	{
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }

        [JsonProperty("ParentId")]
        public int ParentId { get; set; }
    }
}
