/*
 * Newtonsoft.Json carrier binding OrigKey, ProdOrigKey and Code to same-named JSON keys.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class CodeSuppJson
    {
        [JsonProperty("OrigKey")]
        public int OrigKey { get; set; }

        [JsonProperty("ProdOrigKey")]
        public int ProdOrigKey { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }
    }
}
