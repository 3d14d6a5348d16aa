/*
 * Collects filters for a Produit search: a list of expression predicates, an optional keyword
 * string, and Skip and Limit paging counts.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Qualatra.Core.Entities.Extra
{
    public class ProduitSearchParams
    {
        #region Constructors(1) - public

        public ProduitSearchParams()
        {
            // Starts with an empty predicate list so filters can be added directly; Skip and Limit
            // stay 0.
            Predicates = new List<Expression<System.Func<Produit, bool>>>();
            SearchKeywords = null;
        }

        #endregion Constructors

        #region Properties(4) - public

        public IList<Expression<System.Func<Produit, bool>>> Predicates { get; set; }

        /// <summary>
        /// Keyword to use when searching using keywordsList
        /// </summary>
        public string SearchKeywords { get; set; }

        public int Skip { get; set; }

        public int Limit { get; set; }

        #endregion Properties
    }
}
