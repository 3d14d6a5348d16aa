/*
 * Product lookups built on the generic DataService. FindOneByCodes gathers exact matches on each
 * code field that the settings enable, and also reaches products through extra codes and package
 * codes by their origin id. FindOneByKeyword and the count and list methods share GetPredicates,
 * which adds one predicate per keyword word, each matching any enabled field. Both searches end in
 * Result, which succeeds only on exactly one match and otherwise reports that there are none or
 * several. The search switches are read from IAppSettings on every call, so a changed setting
 * applies to the next search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services.Data
{
    public class ProduitDataServiceEx : DataService, IProduitDataServiceEx
    {
        /// <summary>
        /// Source of the search switches; their values are read at each search and are not copied
        /// into fields.
        /// </summary>
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// A StockService of its own, built on the same database manager and used only by
        /// CreateDechargement.
        /// </summary>
        private readonly StockService _stockService;

        public ProduitDataServiceEx(IDatabaseManager databaseManager, IAppSettings appSettings)
            : base(databaseManager)
        {
            _appSettings = appSettings;
            _stockService = new StockService(databaseManager, appSettings);
        }

        public OperationResults FindOneByCodes(string keywords, out Produit produit, out IList<Produit> produits)
        {
            // The out values are cleared first, so every return path, the early failure included,
            // leaves them null unless Result fills them.
            produit = null;
            produits = null;
            // Without keywords nothing is queried, and a failure carrying KeywordRequired is
            // returned.
            if (!keywords.HasValue())
                return Fail(Constants.KeywordRequired);

            // Exact match on each code the settings enable: code, reference, barcode, extra codes, package codes.
            var kw = keywords.Trim();
            var found = new List<Produit>();
            if (_appSettings.IsSearchByCodeProduitEnabled) found.AddRange(Get<Produit>(p => p.Code == kw));
            if (_appSettings.IsSearchByRefProduitEnabled) found.AddRange(Get<Produit>(p => p.Reference == kw));
            if (_appSettings.IsSearchByBcProduitEnabled) found.AddRange(Get<Produit>(p => p.CodeBarre == kw));
            // Extra codes and package codes point to products through ProduitOriginId, so their
            // origin ids are collected first and then resolved against Produit.OriginId.
            var originIds = new List<int>();
            if (_appSettings.IsSearchByCodeSuppProduitEnabled) originIds.AddRange(Get<CodeSupp>(c => c.Code == kw).Select(c => c.ProduitOriginId));
            if (_appSettings.IsSearchByCodeColisIncluded) originIds.AddRange(Get<Colisage>(c => c.Code == kw).Select(c => c.ProduitOriginId));
            // Distinct avoids querying the same origin twice when a code exists both as an extra
            // code and as a package code.
            originIds.Distinct().ForEach(o => found.AddRange(Get<Produit>(p => p.OriginId == o)));

            // A product matched by several fields appears several times in found, and grouping by
            // Id keeps one of each. For example, if "A1" equals a product's Code and also its
            // Reference, found has two entries but one group, so the search succeeds.
            return Result(found.GroupBy(p => p.Id).Select(g => g.First()).ToList(), out produit, out produits);
        }

        /// <summary>
        /// Unlike FindOneByCodes, this matches substrings of each keyword word, through
        /// GetPredicates, and it can also search Designation.
        /// </summary>
        public OperationResults FindOneByKeyword(string keywords, out Produit produit, out IList<Produit> produits)
        {
            produit = null;
            produits = null;
            if (!keywords.HasValue())
                return Fail(Constants.KeywordRequired);

            // Two rows are enough to tell one match from several.
            return Result(Get(GetPredicates(keywords), 0, 2).ToList(), out produit, out produits);
        }

        /// <summary>
        /// Builds the same predicate list as GetProduits, so a count and a page of results describe
        /// the same search.
        /// </summary>
        public int Count(ProduitSearchParams psp)
        {
            var predicates = GetPredicates(psp.SearchKeywords);
            predicates.AddAll(psp.Predicates, false);
            return Count(predicates);
        }

        public IEnumerable<Produit> GetProduits(ProduitSearchParams produitSearchParams, Expression<Func<Produit, object>> orderBy, Constants.Sorted sort)
        {
            var predicates = GetPredicates(produitSearchParams.SearchKeywords);
            predicates.AddAll(produitSearchParams.Predicates, false);
            // Skip and Limit from the search parameters page the sorted results, and no include
            // expressions are passed.
            return Get(predicates, orderBy, sort, produitSearchParams.Skip, produitSearchParams.Limit);
        }

        /// <summary>
        /// Delegates to the private StockService with 0 as the argument.
        /// </summary>
        public OperationResultsWithData CreateDechargement() => _stockService.CreateDechargement(0);

        private IList<Expression<Func<Produit, bool>>> GetPredicates(string keyWord)
        {
            // The list starts with an always-true predicate, so it is never empty: with no keyword
            // it matches every product.
            IList<Expression<Func<Produit, bool>>> predicates = new List<Expression<Func<Produit, bool>>> { f => true };
            if (!keyWord.HasValue())
                return predicates;

            // The four switches are copied into locals, so the predicates built below capture
            // plain bools instead of calls on the settings.
            bool byCode = _appSettings.IsSearchByCodeProduitEnabled, byDesign = _appSettings.IsSearchByDesignProduitEnabled,
                byRef = _appSettings.IsSearchByRefProduitEnabled, byBc = _appSettings.IsSearchByBcProduitEnabled;
            // Every space-separated word must be found in one of the enabled fields.
            keyWord.Trim().ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(s =>
                predicates.Add(f => (byCode && f.Code.Contains(s)) || (byDesign && f.Designation.Contains(s))
                                    || (byRef && f.Reference.Contains(s)) || (byBc && f.CodeBarre.Contains(s))));
            return predicates;
        }

        /// <summary>
        /// Success means exactly one match, and only then is produit set. produits holds all
        /// matches whenever there is at least one, the single match included. No match adds
        /// IdSearchNoItemFound, while two or more add IdSearchMultipleItemsFound.
        /// </summary>
        private static OperationResults Result(IList<Produit> found, out Produit produit, out IList<Produit> produits)
        {
            var results = new OperationResults { Success = found.Count == 1 };
            produit = results.Success ? found[0] : null;
            produits = found.Any() ? found : null;
            if (!results.Success)
                results.AddMessage(found.Any() ? Constants.IdSearchMultipleItemsFound : Constants.IdSearchNoItemFound);
            return results;
        }

        /// <summary>
        /// Builds a failed result carrying one message; it is used for a missing keyword.
        /// </summary>
        private static OperationResults Fail(string message)
        {
            var results = new OperationResults { Success = false };
            results.AddMessage(message);
            return results;
        }
    }
}
