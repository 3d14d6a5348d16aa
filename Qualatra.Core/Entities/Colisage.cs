/*
 * Plain entity for a product's Colisage, holding a Code, a Label, a numeric Facteur and an
 * IsDefault flag.
 */
namespace Qualatra.Core.Entities
{
    public class Colisage : Interfaces.IEntityEx
    {
        public virtual int Id { get; set; }
        public virtual int ProduitOriginId { get; set; }
        public virtual string Code { get; set; }
        public virtual string Label { get; set; }
        public virtual double Facteur { get; set; }
        public virtual bool IsDefault { get; set; }

        /// <summary>
        /// Renders the Label and Facteur, e.g. Label "Box" with Facteur 12 gives "Colisage Box
        /// avec: 12".
        /// </summary>
        public override string ToString()
        {
            return $"Colisage {Label} avec: {Facteur}";
        }
    }
}
