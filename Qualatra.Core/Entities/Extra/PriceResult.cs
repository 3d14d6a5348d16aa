/*
 * Pairs a decimal Price with an integer TarifIdx.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class PriceResult
    {
        #region Properties(2) - public

        public int TarifIdx { get; set; }

        public decimal Price { get; set; }

        #endregion Properties
    }
}
