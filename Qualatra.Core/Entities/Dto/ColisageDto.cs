/*
 * Plain data holder for one packaging option of a product, with its code, label, numeric factor
 * and default flag.
 */
namespace Qualatra.Core.Entities.Dto
{
    public class ColisageDto
    {
        public int Id { get; set; }
        public int ProduitOriginId { get; set; }
        public string Code { get; set; }
        public string Label { get; set; }
        public double Facteur { get; set; }
        public bool IsDefault { get; set; }
    }
}
