/*
 * Flat data row for one detail line: design, quantity, unit price, subtotal, family name and code,
 * and status, with no behavior.
 */
namespace Qualatra.Core.Entities.Dto
{
    public class FlatDetail
    {
        public string Design { get; set; }
        public double Qte { get; set; }
        public decimal Pu { get; set; }
        public decimal SubTotal { get; set; }
        public string Famille { get; set; }
        public string CFam { get; set; }
        public string Statut { get; set; }
    }
}
