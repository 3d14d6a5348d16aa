/*
 * Date range filter in which each bound has its own enable flag. Its setters go through
 * SetProperty, so bindings are notified of changes.
 */
using System;

namespace Qualatra.Core.Entities.Filters
{
    public class PeriodFilters : FiltersBase
    {

        private DateTime _startDate;
        public DateTime StartDate { get => _startDate; set => SetProperty(ref _startDate, value); }

        private DateTime _endDate;
        public DateTime EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }

        /// <summary>
        /// Computed on each read, true when either bound is enabled. It raises no notification of
        /// its own when those flags change.
        /// </summary>
        public bool IsPeriodEnabled => IsStartDateEnabled || IsEndDateEnabled;

        private bool _isStartDateEnabled = false;
        public bool IsStartDateEnabled { get => _isStartDateEnabled; set => SetProperty(ref _isStartDateEnabled, value); }

        private bool _isEndDateEnabled = false;
        public bool IsEndDateEnabled { get => _isEndDateEnabled; set => SetProperty(ref _isEndDateEnabled, value); }
    }
}
