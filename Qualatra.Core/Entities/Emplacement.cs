/*
 * Plain entity holding an Id, a Code and a Label, without behaviour.
 */
namespace Qualatra.Core.Entities
{
    public class Emplacement : Interfaces.IEntityEx
    {
        public virtual int Id { get; set; }
        public virtual string Code { get; set; }
        public virtual string Label { get; set; }
    }
}
