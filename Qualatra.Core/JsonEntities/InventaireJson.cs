/*
 * Holds one flat JSON row for Newtonsoft.Json to read or write. The row puts Inv-prefixed fields
 * next to one DetInv line and a full copy of that line's product fields.
 */
namespace Qualatra.Core.JsonEntities
{
    using System;
    using Newtonsoft.Json;

    public class InventaireJson
    {
        [JsonProperty("InvScomPeKey")]
        public int InvScomPeKey { get; set; }

        [JsonProperty("InvLabel")]
        public string InvLabel { get; set; }

        /// <summary>
        /// Newtonsoft.Json parses this from a JSON date string, and a value it cannot parse makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("InvDate")]
        public DateTime InvDate { get; set; }

        [JsonProperty("DetInvOrigKey")]
        public int DetInvOrigKey { get; set; }

        [JsonProperty("DetInvScomPeKey")]
        public int DetInvScomPeKey { get; set; }

        [JsonProperty("DetInvPmp")]
        public decimal DetInvPmp { get; set; }

        /// <summary>
        /// The quantity is double and DetInvPmp is decimal, so combining them needs an explicit
        /// conversion.
        /// </summary>
        [JsonProperty("DetInvQte")]
        public double DetInvQte { get; set; }

        [JsonProperty("ProdCode")]
        public string ProdCode { get; set; }

        [JsonProperty("ProdRef")]
        public string ProdRef { get; set; }

        [JsonProperty("ProdCB")]
        public string ProdCB { get; set; }

        [JsonProperty("ProdDesign")]
        public string ProdDesign { get; set; }

        [JsonProperty("ProdTvaKey")]
        public int ProdTvaKey { get; set; }

        [JsonProperty("ProdScomPeKey")]
        public int ProdScomPeKey { get; set; }

        [JsonProperty("ProdOrigKey")]
        public int ProdOrigKey { get; set; }

        [JsonProperty("ProdEmplKey")]
        public int ProdEmplKey { get; set; }

        [JsonProperty("ProdFamKey")]
        public int ProdFamKey { get; set; }

        /// <summary>
        /// The five price fields are decimal, so they are read exactly from JSON numbers, and each
        /// defaults to 0 when absent.
        /// </summary>
        [JsonProperty("ProduitPv1")]
        public decimal ProduitPv1 { get; set; }

        [JsonProperty("ProduitPv2")]
        public decimal ProduitPv2 { get; set; }

        [JsonProperty("ProduitPv3")]
        public decimal ProduitPv3 { get; set; }

        [JsonProperty("ProduitPv4")]
        public decimal ProduitPv4 { get; set; }

        [JsonProperty("ProduitPv5")]
        public decimal ProduitPv5 { get; set; }

        /// <summary>
        /// Unlike sousfamkey in ExpProduitJson, this is not nullable, so a JSON null for this key
        /// throws instead of mapping to null.
        /// </summary>
        [JsonProperty("ProdSousFamKey")]
        public int ProdSousFamKey { get; set; }

        [JsonProperty("ProdStatusKey")]
        public int ProdStatusKey { get; set; }

        [JsonProperty("ProdMarqueKey")]
        public int ProdMarqueKey { get; set; }

        /// <summary>
        /// This uses the same key name as in ExpTiersJson, and a missing value leaves 0.
        /// </summary>
        [JsonProperty("VendeurKey")]
        public int VendeurKey { get; set; }
    }
}
