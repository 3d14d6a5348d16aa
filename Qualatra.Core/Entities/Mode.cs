/*
 * Plain entity whose CalcTimbre flag tells Piece.CalcTotals whether to compute a Timbre.
 */
namespace Qualatra.Core.Entities
{
    public class Mode : Interfaces.IEntityEx
    {
        public virtual int Id { get; set; }

        public virtual string Label { get; set; }

        public virtual bool CalcTimbre { get; set; }
    }
}
