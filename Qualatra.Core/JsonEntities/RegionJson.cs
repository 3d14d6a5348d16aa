/*
 * Binds a region's key and label to the RegionKey and Label JSON keys via Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class RegionJson
    {
        [JsonProperty(PropertyName = "RegionKey")]
        public int RegionKey { get; set; }
        [JsonProperty(PropertyName = "Label")]
        public string Label { get; set; }
    }
}
