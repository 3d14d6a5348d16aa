/*
 * Plain data holder for one line of a document. It carries quantities, base and discounted unit
 * prices, discount amount and percent, tax and totals before and after tax, along with product
 * fields copied flat onto the line and nested packaging and tax objects. It has no constructor or
 * logic, so every value is whatever the caller assigns.
 */
using LiteDB;

namespace Qualatra.Core.Entities.Dto
{
    public class PieceDetailDto
    {
        public int Id { get; set; }
        /// <summary>
        /// Quantities are double while prices and totals are decimal, so any product of the two
        /// needs an explicit conversion.
        /// </summary>
        public double Qte { get; set; }
        public double QteColis { get; set; }
        public decimal PuHtInitBase { get; set; }
        public decimal PuHtInit { get; set; }
        public decimal Rist { get; set; }
        public double RistPourcent { get; set; }
        public decimal PuHt { get; set; }
        public decimal SousTotalHt { get; set; }
        public decimal SousTotalTva { get; set; }
        public decimal PuTtc { get; set; }
        public decimal SousTotalTtc { get; set; }
        public int ProduitId { get; set; }
        public string ProduitCode { get; set; }
        public string ProduitRef { get; set; }
        public string ProduitCb { get; set; }
        public string ProduitDesign { get; set; }
        public int ProduitOrigId { get; set; }
        public int ProduitEmplKey { get; set; }
        public int ProduitFamKey { get; set; }
        public int ProduitTaxeId { get; set; }
        /// <summary>
        /// The five sale prices are separate properties rather than a collection, so code choosing
        /// a price level must name each one.
        /// </summary>
        public decimal ProduitPrixVente1 { get; set; }
        public decimal ProduitPrixVente2 { get; set; }
        public decimal ProduitPrixVente3 { get; set; }
        public decimal ProduitPrixVente4 { get; set; }
        public decimal ProduitPrixVente5 { get; set; }
        public int ProdStatusKey { get; set; }
        public int ProdSousFamKey { get; set; }
        public int ProdMarqueKey { get; set; }
        public string ProdFullPathPhoto { get; set; }
        public int PromoId { get; set; }
        /// <summary>
        /// Colisage and Taxe have no initializer, so they stay null until assigned and readers must
        /// check before dereferencing.
        /// </summary>
        public ColisageDto Colisage { get; set; }
        public TaxeDto Taxe { get; set; }
    }
}
