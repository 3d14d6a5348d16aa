/*
 * Statut is a plain id, code and label record with no change notification.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class Statut : IEntityEx 
    {
        public virtual int Id { get; set; }
        public virtual string Code { get; set; }
        public virtual string Label { get; set; }
    }
}
