/*
 * Carries a last price, quantity and date keyed by TiersKey and ProduitKey, with the attributes
 * mapping them to lowercase JSON keys.
 */
namespace Qualatra.Core.JsonEntities
{
    using Newtonsoft.Json;

    public class HistoPriceJson
    {
        [JsonProperty("tierskey")]
        public int TiersKey { get; set; }

        [JsonProperty("produitkey")]
        public int ProduitKey { get; set; }

        [JsonProperty("lastprice")]
        public decimal LastPrice { get; set; }

        [JsonProperty("lastqte")]
        public double LastQte { get; set; }

        /// <summary>
        /// This is kept as a string, so no date parsing takes place.
        /// </summary>
        [JsonProperty("lastdate")]
        public string LastDate { get; set; }
    }
}
