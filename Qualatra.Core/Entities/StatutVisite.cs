/*
 * StatutVisite is a plain id and label record, which Visite references as an object.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class StatutVisite : IEntityEx 
    {
        public virtual int Id { get; set; }
        public virtual string Label { get; set; }
    }
}
