/*
 * Holds summary amounts for a piece; it derives from BindableBase, but its plain auto-properties
 * never raise PropertyChanged.
 */
using Prism.Mvvm;

namespace Qualatra.Core.Entities.Extra
{
    public class PieceExtraInfos : BindableBase
    {

        public decimal TotalHtInit { get; set; } = 0;

        public decimal TotalTva { get; set; } = 0;

        public decimal TotalTtc { get; set; } = 0;


        /// <summary>
        /// A double, unlike the decimal amounts around it, so combining them in arithmetic needs an
        /// explicit cast.
        /// </summary>
        public double RistPourcent { get; set; } = 0;


        public decimal Timbre { get; set; } = 0;

        public decimal Versement { get; set; }

        public decimal Net { get; set; }

        public decimal Solde { get; set; }

        public int TypeTiers { get; set; }

    }
}
