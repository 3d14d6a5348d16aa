/*
 * Region is a plain id and label pair with no change notification.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class Region : IEntityEx 
    {
        public virtual string Label { get; set; }
        public virtual int Id { get; set; }
    }
}
