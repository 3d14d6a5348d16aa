/*
 * SousFamille is a plain record whose ParentId is an int key, not an object reference.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class SousFamille : IEntityEx 
    {
        public virtual int Id { get; set; }
        public virtual string Code { get; set; }
        public virtual string Label { get; set; }
        public virtual int ParentId { get; set; }
    }
}
