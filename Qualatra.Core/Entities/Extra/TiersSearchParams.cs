/*
 * Mutable set of search criteria over Tiers: predicates, an optional flag, keywords, paging values
 * and a type filter.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Core.Entities.Extra
{
	public class TiersSearchParams
	{
		public TiersSearchParams()
		{
			// IsSpecial and SearchKeywords start null and TypeTiers starts at All. Skip and Limit
			// keep their default of 0.
			this.Predicates = new List<Expression<Func<Tiers, bool>>>();
			this.IsSpecial = null;
			this.SearchKeywords = null;
			this.TypeTiers = TiersTypeEnum.All;
		}

		/// <summary>
		/// Predicates are expression trees rather than delegates, so a query provider can translate
		/// them instead of only running them in memory.
		/// </summary>
		public IList<Expression<Func<Tiers, bool>>> Predicates { get; set; }

		public System.Nullable<bool> IsSpecial { get; set; }

		public string SearchKeywords { get; set; }

		public int Skip { get; set; }

		public int Limit { get; set; }

		public TiersTypeEnum TypeTiers { get; set; }
	}
}
