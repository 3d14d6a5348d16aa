/*
 * Newtonsoft.Json maps this plain holder to JSON objects whose keys match each property name
 * exactly.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class MarqueJson
    {
        [JsonProperty ("OrigKey")]
        public  int OrigKey { get; set; }
        
        [JsonProperty ("Code")]
        public  string Code { get; set; }
        
        [JsonProperty ("Label")]
        public string Label { get; set; }

    }
}
