/*
 * Mutable data holder with three integer identifiers, two double quantities and a decimal price,
 * with no behavior.
 */
namespace Qualatra.Infrastructure.Services
{
    public class SimpleDetail
    {
        public int ProdId { get; set; }
        public int ColisId { get; set; }
        public int TaxeId { get; set; }
        public double Qte { get; set; }
        public double QteColis { get; set; }
        public decimal Prix { get; set; }
    }
}
