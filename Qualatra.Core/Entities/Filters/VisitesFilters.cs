/*
 * Filters Visite records by tiers type and date range on top of PeriodFilters. SetSummary fills
 * Summary with readable text for the chosen type and dates, and GetWhereFilters builds the
 * matching predicate expressions from TypeTiers and the date flags. The summary depends on
 * IsFiltersApplied, while the date predicates depend on IsPeriodEnabled.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using System.Collections.Generic;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Filters
{
	public class VisitesFilters : PeriodFilters
	{
		public TypeTiers TypeTiers { get; set; }

		/// <summary>
		/// Summary is empty when no filter is applied. Otherwise it holds the type label followed
		/// by one date phrase: "Du … au …", "A partir du …" or "Jusqu'au …".
		/// </summary>
		public override void SetSummary()
		{
			if (!this.IsFiltersApplied)
			{
				this.Summary = string.Empty;
				return;
			}

			var sb = new StringBuilder();
			// The label is added only for an Id above 0. The following ", " is later trimmed when
			// no date follows.
			if (this.TypeTiers != null && this.TypeTiers.Id > 0) sb.AppendFormat("{0}, ", this.TypeTiers.Label);

			if (this.IsStartDateEnabled)
			{
				if (this.IsEndDateEnabled) sb.AppendFormat("Du {0} au {1}", this.StartDate, this.EndDate);
				if (!this.IsEndDateEnabled) sb.AppendFormat("A partir du {0}", this.StartDate);
			}
			if (!this.IsStartDateEnabled && this.IsEndDateEnabled) sb.AppendFormat("Jusqu'au {0}", this.EndDate);

			this.Summary = sb.ToString().Trim();
		}

		/// <summary>
		/// Returns a list that always starts with e =&gt; true, so it holds at least one
		/// expression.
		/// </summary>
		public IList<Expression<Func<Visite, bool>>> GetWhereFilters()
		{
			List<Expression<Func<Visite, bool>>> expressions = new List<Expression<Func<Visite, bool>>>()
			{
				e => true
			};

			if (this.TypeTiers != null)
			{
				// The comparison uses TypeTiers.Id as read at evaluation time, because the lambda
				// captures this.
				if (this.TypeTiers.Id > 0) expressions.Add(e => e.Type == this.TypeTiers.Id);
			}

			if (this.IsPeriodEnabled)
			{
				// The start and end bounds are both inclusive, and each bound is added only when
				// its own flag is set.
				if (this.IsStartDateEnabled && this.IsEndDateEnabled) expressions.Add(e => (e.Date >= this.StartDate && e.Date <= this.EndDate));
				else if (this.IsStartDateEnabled) expressions.Add(e => e.Date >= this.StartDate);
				else if (this.IsEndDateEnabled) expressions.Add(e => e.Date <= this.EndDate);
			}

			return expressions;
		}
	}
}
