/*
 * Plain entity holding a Code string against a ProduitOriginId, keyed by Id.
 */
namespace Qualatra.Core.Entities
{
    public class CodeSupp : Interfaces.IEntityEx
    {
        public virtual int Id { get; set; }
        public virtual int ProduitOriginId { get; set; }
        public virtual string Code { get; set; }
    }
}
