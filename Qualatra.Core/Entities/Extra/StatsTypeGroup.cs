/*
 * An observable collection of SyntheseLabel items that also carries a long and a short name,
 * usable as a grouped list source.
 */
using System.Collections.ObjectModel;

namespace Qualatra.Core.Entities.Extra
{
    public class StatsTypeGroup : ObservableCollection<SyntheseLabel>
    {
        #region Properties(2) - public

        public string LongName { get; set; }

        public string ShortName { get; set; }

        #endregion Properties
    }

}
