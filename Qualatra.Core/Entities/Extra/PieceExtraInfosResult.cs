/*
 * Returns RistPourcent, Timbre and Versement as plain properties that raise no change
 * notifications.
 */
using Prism.Mvvm;

namespace Qualatra.Core.Entities.Extra
{
    public class PieceExtraInfosResult : BindableBase
    {
        public double RistPourcent { get; set; }

        public decimal Timbre { get; set; }

        public decimal Versement { get; set; }

    }
}
