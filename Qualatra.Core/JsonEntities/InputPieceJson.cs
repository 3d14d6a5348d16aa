/*
 * Mirrors one flat JSON object that mixes Piece-prefixed fields with the quantities and unit price
 * for one ProdKey. Newtonsoft.Json fills it, and it holds no logic.
 */
namespace Qualatra.Core.JsonEntities
{
    using System;
    using Newtonsoft.Json;

    public class InputPieceJson
    {
        [JsonProperty("PieceOrigKey")]
        public int PieceOrigKey { get; set; }

        [JsonProperty("PieceTypeKey")]
        public int PieceTypeKey { get; set; }

        [JsonProperty("TiersKey")]
        public int TiersKey { get; set; }

        [JsonProperty("PieceModeKey")]
        public int PieceModeKey { get; set; }

        /// <summary>
        /// Newtonsoft.Json converts an ISO 8601 string here, and text it cannot parse as a date
        /// makes deserialization throw.
        /// </summary>
        [JsonProperty("PieceDate")]
        public DateTime PieceDate { get; set; }

        [JsonProperty("PieceRef")]
        public string PieceRef { get; set; }

        [JsonProperty("PieceLbl")]
        public string PieceLbl { get; set; }

        [JsonProperty("ProdKey")]
        public int ProdKey { get; set; }

        [JsonProperty("ProdTvaKey")]
        public int ProdTvaKey { get; set; }

        /// <summary>
        /// Quantities are double while PieceDetPu is decimal, so multiplying them needs an explicit
        /// cast.
        /// </summary>
        [JsonProperty("PieceDetQte")]
        public double PieceDetQte { get; set; }

        [JsonProperty("ColisOrigKey")]
        public int ColisOrigKey { get; set; }

        [JsonProperty("PieceDetQteColis")]
        public double PieceDetQteColis { get; set; }

        [JsonProperty("PieceDetPu")]
        public decimal PieceDetPu { get; set; }
    }
}
