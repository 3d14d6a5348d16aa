/*
 * Newtonsoft.Json maps one flat JSON object onto this class and binds each property to the key
 * named in its JsonProperty attribute, which here always equals the property name. Keys prefixed
 * Tiers, Piece, Prod and PieceDet sit side by side, with no nested objects or arrays. A missing
 * key leaves a value-typed property at its default (0, false, DateTime.MinValue), while a JSON
 * null for one of them makes deserialization throw.
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class PieceJson
    {
        /// <summary>
        /// Integer keys like this one take JSON whole numbers, and a missing key leaves 0, so 0
        /// cannot be told apart from absence.
        /// </summary>
        [JsonProperty ("PieceLivrBcOrigKey")]
        public int PieceLivrBcOrigKey { get; set; }
        
        [JsonProperty ("TiersKey")]
        public int TiersKey { get; set; }
        
        [JsonProperty ("TiersScompPeKey")]
        public int TiersScompPeKey { get; set; }
        
        [JsonProperty ("TiersCode")]
        public string TiersCode { get; set; }
        /// <summary>
        /// The attribute still binds to TiersRaisonSociale below, because blank lines between an
        /// attribute and its member do not matter in C#.
        /// </summary>
        [JsonProperty ("TiersRaisonSociale")]
        
        public string TiersRaisonSociale { get; set; }

        [JsonProperty("TiersAdresse")]
        public string TiersAdresse { get; set; }

        [JsonProperty("TiersTel")]
        public string TiersTel { get; set; }

        [JsonProperty("TiersFax")]
        public string TiersFax { get; set; }
        
        [JsonProperty("TiersTypeKey")]
        public int TiersTypeKey { get; set; }
        
        [JsonProperty ("PieceScomPeKey")]
        public int PieceScomPeKey { get; set; }
        
        /// <summary>
        /// PieceRist and PieceRistPourcent are double, while PieceDetRist is decimal, so the same
        /// JSON number such as 0.1 is held exactly under one key and only approximately under the
        /// other.
        /// </summary>
        [JsonProperty ("PieceRist")]
        public double PieceRist { get; set; }
        
        [JsonProperty ("PieceRistPourcent")]
        public double PieceRistPourcent { get; set; }
        
        [JsonProperty ("PieceTypeKey")]
        public int PieceTypeKey { get; set; }
        
        [JsonProperty ("PieceRef")]
        public string PieceRef { get; set; }
        
        /// <summary>
        /// Newtonsoft parses ISO 8601 date strings into this DateTime by default, and PieceDateTime
        /// further down is a separate key filled on its own.
        /// </summary>
        [JsonProperty ("PieceDate")]
        public DateTime PieceDate { get; set; }
        [JsonProperty ("PieceModeKey")]
        public int PieceModeKey { get; set; }
        
        [JsonProperty ("PieceLbl")]
        public string PieceLbl { get; set; }
        
        /// <summary>
        /// Decimal values such as this one hold base-10 fractions like 0.10 exactly, unlike the
        /// double fields.
        /// </summary>
        [JsonProperty ("PieceTotalRglt")]
        public decimal PieceTotalRglt { get; set; }
        
        [JsonProperty ("ProdKey")]
        public int ProdKey { get; set; }
        
        [JsonProperty ("ProdScomPeKey")]
        public int ProdScomPeKey { get; set; }
        
        [JsonProperty ("ProdCode")]
        public string ProdCode { get; set; }
        
        [JsonProperty ("ProdRef")]
        public string ProdRef { get; set; }
        
        [JsonProperty ("ProdCodeBarre")]
        public string ProdCodeBarre { get; set; }
        
        [JsonProperty ("ProdDesignation")]
        public string ProdDesignation { get; set; }
        
        [JsonProperty ("ProdEmplKey")]
        public int ProdEmplKey { get; set; }
        
        [JsonProperty ("ProdFamKey")]
        public int ProdFamKey { get; set; }
        
        [JsonProperty ("ProdTvaKey")]
        public int ProdTvaKey { get; set; }
        
        /// <summary>
        /// PieceDetQte is double, so multiplying it by the decimal PieceDetPu needs an explicit
        /// cast in C#.
        /// </summary>
        [JsonProperty ("PieceDetQte")]
        public double PieceDetQte { get; set; }
        
        [JsonProperty ("PieceDetPuInit")]
        public decimal PieceDetPuInit { get; set; }
        
        [JsonProperty ("PieceDetRist")]
        public decimal PieceDetRist { get; set; }
        
        [JsonProperty ("PieceDetRistPourcent")]
        public double PieceDetRistPourcent { get; set; }
    
        [JsonProperty ("PieceDetPu")]
        public decimal PieceDetPu { get; set; }
        
        [JsonProperty ("PieceDetColisKey")]
        public int PieceDetColisKey { get; set; }
        
        [JsonProperty ("PieceDetColisage")]
        public string PieceDetColisage { get; set; }
        
        [JsonProperty ("PieceDetColisTailleColis")]
        public double PieceDetColisTailleColis { get; set; }
        
        [JsonProperty ("PieceDetColisQteColis")]
        public double PieceDetColisQteColis { get; set; }
        
        [JsonProperty ("PieceDetTvaKey")]
        public int PieceDetTvaKey { get; set; }
        
        /// <summary>
        /// The five ProdTarif values are separate decimal properties, not an array, so each one
        /// needs its own key in the JSON.
        /// </summary>
        [JsonProperty ("ProdTarif1Ht")]
        public decimal ProdTarif1Ht { get; set; }
        
        [JsonProperty ("ProdTarif2Ht")]
        public decimal ProdTarif2Ht { get; set; }
        
        [JsonProperty ("ProdTarif3Ht")]
        public decimal ProdTarif3Ht { get; set; }
        
        [JsonProperty ("ProdTarif4Ht")]
        public decimal ProdTarif4Ht { get; set; }
        
        [JsonProperty ("ProdTarif5Ht")]
        public decimal ProdTarif5Ht { get; set; }
        
        /// <summary>
        /// PieceLatitude, PieceLongitude, TiersLatitude and TiersLongitude are strings, so numeric
        /// use must parse them first, and a missing key leaves null rather than 0.
        /// </summary>
        [JsonProperty ("PieceLatitude")]
        public string PieceLatitude { get; set; }
        
        [JsonProperty ("PieceLongitude")]
        public string PieceLongitude { get; set; }
        
        [JsonProperty ("PieceDateTime")]
        public DateTime PieceDateTime { get; set; }
        
        [JsonProperty ("VendeurKey")]
        public int VendeurKey { get; set; }
        
        [JsonProperty ("TiersLongitude")]
        public string TiersLongitude { get; set; }
        
        [JsonProperty ("TiersLatitude")]
        public string TiersLatitude { get; set; }

        /// <summary>
        /// TiersSpecial takes a JSON true or false.
        /// </summary>
        [JsonProperty ("TiersSpecial")]
        public bool TiersSpecial { get; set; }
        
        [JsonProperty ("ProdSousFamKey")]
        public int ProdSousFamKey { get; set; }
        
        [JsonProperty ("ProdStatusKey")]
        public int ProdStatusKey { get; set; }
        
        /// <summary>
        /// When Newtonsoft serializes this class, it writes keys in declaration order, so
        /// ProdMarqueKey comes out last.
        /// </summary>
        [JsonProperty ("ProdMarqueKey")]
        public int ProdMarqueKey { get; set; }

    }
}
