/*
 * Newtonsoft.Json carrier whose properties map to same-named JSON keys; if a key is absent, its
 * numeric property stays at zero.
 */
using Newtonsoft.Json;
using System;

namespace Qualatra.Core.JsonEntities
{
    public class ChargementJson
    {
        [JsonProperty("ChgOrigKey")]
        public Int32 ChgOrigKey { get; set; }

        [JsonProperty("ChgRef")]
        public String ChgRef { get; set; }

        [JsonProperty("ChgDate")]
        public DateTime ChgDate { get; set; }

        [JsonProperty("ChgLbl")]
        public String ChgLbl { get; set; }

        [JsonProperty("ProdKey")]
        public Int32 ProdKey { get; set; }

        [JsonProperty("ChgQte")]
        public Double ChgQte { get; set; }

        /// <summary>
        /// Typed Int32, unlike the bool IsChargement in ChargDechgJson.
        /// </summary>
        [JsonProperty("IsChrg")]
        public Int32 IsChrg { get; set; }
    }
}
