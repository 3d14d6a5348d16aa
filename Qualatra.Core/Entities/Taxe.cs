/*
 * Taxe is a plain record whose decimal Taux is stored as given, with no range enforced.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class Taxe : IEntityEx 
    {
        public virtual string Label { get; set; }
        public virtual decimal Taux { get; set; }
        public virtual int Id { get; set; }
    }
}
