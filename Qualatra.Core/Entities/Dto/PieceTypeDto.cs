/*
 * Data holder describing a document type, with an id, label, abbreviation and boolean flags for
 * direction, stock, pricing, fiscal and balance behavior.
 */
namespace Qualatra.Core.Entities.Dto
{
    public class PieceTypeDto
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Abr { get; set; }
        /// <summary>
        /// Each flag is independent, so nothing here stops IsEntree and IsSortie from both being
        /// true.
        /// </summary>
        public bool IsEntree { get; set; }
        public bool IsSortie { get; set; }
        public bool IsStock { get; set; }
        public bool IsSpecial { get; set; }
        public bool UsePmp { get; set; }
        public bool UsePvs { get; set; }
        public bool IsPieceFisc { get; set; }
        public bool IsCalcSoldeTiers { get; set; }
    }
}
