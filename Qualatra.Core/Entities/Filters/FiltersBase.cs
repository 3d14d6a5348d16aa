/*
 * Base for filter groups that holds a Summary string and an IsFiltersApplied flag, which starts
 * false. SetSummary does nothing here. Subclasses such as DetInvFilters override it to build
 * Summary.
 */
using Prism.Mvvm;

namespace Qualatra.Core.Entities.Filters
{
    public class FiltersBase : BindableBase
    {
        private string _summary;
        public string Summary { get => _summary; set => _summary = value; }

        public FiltersBase()
        {
            IsFiltersApplied = false;
        }

        private bool _isFiltersApplied;
        public bool IsFiltersApplied
        {
            get => _isFiltersApplied;
            set => _isFiltersApplied = value;
        }

        public virtual void SetSummary() { }
    }
}
