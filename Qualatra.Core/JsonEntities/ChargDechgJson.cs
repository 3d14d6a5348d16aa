/*
 * Plain Newtonsoft.Json carrier: JsonProperty ties every property to a JSON key of its own name,
 * so renaming a C# property leaves the serialized key unchanged.
 */
using Newtonsoft.Json;
using System;

namespace Qualatra.Core.JsonEntities
{
    public class ChargDechgJson
    {
        [JsonProperty("IsChargement")]
        public bool IsChargement { get; set; }

        [JsonProperty("PieceScomPeKey")]
        public Int32 PieceScomPeKey { get; set; }

        [JsonProperty("PieceRef")]
        public String PieceRef { get; set; }

        [JsonProperty("PieceDate")]
        public DateTime PieceDate { get; set; }

        [JsonProperty("PieceLbl")]
        public String PieceLbl { get; set; }

        [JsonProperty("ProdKey")]
        public Int32 ProdKey { get; set; }

        [JsonProperty("PieceDetQte")]
        public Double PieceDetQte { get; set; }

        /// <summary>
        /// The coordinates are strings, so they pass through as text with no numeric parsing.
        /// </summary>
        [JsonProperty("PieceLatitude")]
        public String PieceLatitude { get; set; }

        [JsonProperty("PieceLongitude")]
        public String PieceLongitude { get; set; }

        /// <summary>
        /// If the key is absent from the JSON, this stays at DateTime.MinValue, because value-type
        /// properties keep their defaults.
        /// </summary>
        [JsonProperty("PieceDateTime")]
        public DateTime PieceDateTime { get; set; }

        [JsonProperty("VendeurKey")]
        public Int32 VendeurKey { get; set; }
    }
}
