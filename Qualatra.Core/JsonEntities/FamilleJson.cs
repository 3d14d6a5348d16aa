/*
 * Maps a record made of a key, a code and a label to and from JSON through Newtonsoft.Json.
 */
namespace Qualatra.Core.JsonEntities
{
    using Newtonsoft.Json;

    public class FamilleJson
    {
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Label")]
        public string Label { get; set; }
    }
}
