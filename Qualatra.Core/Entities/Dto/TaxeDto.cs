/*
 * Carries a tax's identifier, label and rate as plain settable properties.
 */
namespace Qualatra.Core.Entities.Dto
{
    public class TaxeDto
    {
        public string Label { get; set; }
        public decimal Taux { get; set; }
        public int Id { get; set; }
    }
}
