/*
 * Newtonsoft.Json reads and writes this holder, and CalcTimbre stays false when its JSON key is
 * absent.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class ModeJson
    {
        [JsonProperty ("ModeOrigKey")]
        public int ModeOrigKey { get; set; }
        
        [JsonProperty ("ModeLabel")]
        public  string ModeLabel { get; set; }
        
        [JsonProperty ("CalcTimbre")]
        public bool CalcTimbre { get; set; }

    }
}
