/*
 * Queries and updates Tiers records through the DataService base class, which receives lists of
 * expression predicates. The private GetPredicates turns a keyword into per-word predicates,
 * shaped by two app settings. The count and list methods combine those with the caller's own
 * predicates so that they filter the same way. The single-record lookups report their outcome as
 * an OperationResults and hand back the matches through out parameters.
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
    public class TiersDataServiceEx : DataService, ITiersDataServiceEx
    {
        private readonly IAppSettings _appSettings;

        public TiersDataServiceEx(IDatabaseManager databaseManager, IAppSettings appSettings)
            : base(databaseManager)
        {
            _appSettings = appSettings;
        }

        /// <summary>
        /// Matches Code exactly against the trimmed, lowercased keyword, together with the caller's
        /// predicates. With one hit, tiers is set and Success is true. With several, tiers is null
        /// but lstTiers keeps every match. With none, or with no keyword, both out values are null.
        /// </summary>
        public OperationResults FindOneByCodes(TiersSearchParams tsp, out Tiers tiers, out IList<Tiers> lstTiers)
        {
            var operationResults = new OperationResults();

            if (!tsp.SearchKeywords.HasValue())
            {
                operationResults.Success = false;
                operationResults.AddMessage(Constants.KeywordRequired);
                tiers = null;
                lstTiers = null;
                return operationResults;
            }

            var keyword = tsp.SearchKeywords.Trim().ToLower();

            IList<Expression<Func<Tiers, bool>>> predicates = new List<Expression<Func<Tiers, bool>>>();

            predicates.AddAll(tsp.Predicates, false);
            predicates.Add(f => f.Code.Equals(keyword));

            lstTiers = new List<Tiers>();
            // No limit is passed here, so every matching record is loaded.
            lstTiers.AddAll(Get(predicates));

            if (lstTiers.Any())
            {
                if (lstTiers.Count == 1)
                {
                    operationResults.Success = true;
                    tiers = lstTiers.First();
                    return operationResults;
                }

                operationResults.Success = false;
                operationResults.AddMessage(Constants.IdSearchMultipleItemsFound);
                tiers = null;
                return operationResults;
            }

            operationResults.Success = false;
            operationResults.AddMessage(Constants.IdSearchNoItemFound);
            tiers = null;
            lstTiers = null;
            return operationResults;
        }

        /// <summary>
        /// The predicates are built the same way as in GetTiers, so this count agrees with the rows
        /// those methods return.
        /// </summary>
        public int Count(TiersSearchParams psp)
        {
            var predicates = GetPredicates(psp.SearchKeywords);
            predicates.AddAll(psp.Predicates, false);

            return Count(predicates);
        }

        public IEnumerable<Tiers> GetTiers(TiersSearchParams tiersSearchParams, Expression<Func<Tiers, object>> orderBy, Constants.Sorted sort)
        {
            var predicates = GetPredicates(tiersSearchParams.SearchKeywords);
            predicates.AddAll(tiersSearchParams.Predicates, false);

            // Skip and Limit from the search params page the sorted result.
            return Get(predicates, orderBy, sort, tiersSearchParams.Skip, tiersSearchParams.Limit);
        }
        
        public IEnumerable<Tiers> GetTiers(TiersSearchParams tiersSearchParams)
        {
            var predicates = GetPredicates(tiersSearchParams.SearchKeywords);
            predicates.AddAll(tiersSearchParams.Predicates, false);

            return Get(predicates);
        }

        /// <summary>
        /// Same outcome rules as FindOneByCodes. The match here is a Contains on each keyword word,
        /// decided by GetPredicates, rather than an exact code comparison.
        /// </summary>
        public OperationResults FindOneByKeyword(TiersSearchParams tsp, out Tiers tiers, out IList<Tiers> lstTiers)
        {
            var operationResults = new OperationResults();

            if (!tsp.SearchKeywords.HasValue())
            {
                operationResults.Success = false;
                operationResults.AddMessage(Constants.KeywordRequired);
                tiers = null;
                lstTiers = null;
                return operationResults;
            }

            var keyword = tsp.SearchKeywords.Trim().ToLower();

            var predicates = GetPredicates(keyword);
            predicates.AddAll(tsp.Predicates, false);

            lstTiers = new List<Tiers>();
            // At most two rows are fetched, which is enough to tell one match from several. On an
            // ambiguous result, lstTiers therefore holds only two entries.
            lstTiers.AddAll(Get(predicates, 0, 2).ToList(), false);
            if (lstTiers.Any())
            {
                if (lstTiers.Count == 1)
                {
                    operationResults.Success = true;
                    tiers = lstTiers.First();
                    return operationResults;
                }

                operationResults.Success = false;
                operationResults.AddMessage(Constants.IdSearchMultipleItemsFound);
                tiers = null;
                return operationResults;
            }

            operationResults.Success = false;
            operationResults.AddMessage(Constants.IdSearchNoItemFound);
            tiers = null;
            lstTiers = null;
            return operationResults;
        }
        
        /// <summary>
        /// The list always starts with an always-true predicate, so it is never empty. Each
        /// space-separated word adds one predicate. For example, " Dupont  Paris " yields "dupont"
        /// and "paris", which gives three predicates. If both settings are off, no word predicate
        /// is added and only the true predicate remains.
        /// </summary>
        private IList<Expression<Func<Tiers, bool>>> GetPredicates(string keyWord)
        {
            IList<Expression<Func<Tiers, bool>>> predicates = new List<Expression<Func<Tiers, bool>>>()
            {
                f => true
            };

            if (keyWord.HasValue())
            {
                // The settings are read once, before the loop, so every word is tested against the
                // same fields.
                var includeSearchByCode = _appSettings.IsSearchByCodeTiersIncluded;
                var includeSearchByNom = _appSettings.IsSearchByNomTiersIncluded;
                keyWord.Trim().ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(s =>
                {
                    if (includeSearchByCode && includeSearchByNom)
                        predicates.Add(f => f.Code.Contains(s) || f.Nom.Contains(s));
                    else if (includeSearchByCode)
                        predicates.Add(f => f.Code.Contains(s));
                    else if (includeSearchByNom)
                        predicates.Add(f => f.Nom.Contains(s));
                });
            }

            return predicates;
        }
        
        public IEnumerable<Tiers> GetTiersWithInScope(double latitude, double longitude, double desiredDistance)
        {
            // A distance within EpsilonDouble of zero means no distance limit. Every tiers that
            // has both coordinates is returned.
            if (Math.Abs(desiredDistance) < Constants.EpsilonDouble)
                return GetAll<Tiers>().Where(a => a.Latitude.HasValue() && a.Longitude.HasValue());

            // All tiers are loaded and then filtered in memory. The Data value from Utils.Distance
            // is converted to double and compared with desiredDistance, in whatever units that
            // method returns.
            return GetAll<Tiers>().Where(a => a.Latitude.HasValue() && a.Longitude.HasValue() && Convert.ToDouble(Utils.Distance(a.Latitude, a.Longitude, latitude, longitude).Data) <= desiredDistance);
        }

        public void  UpdateRevisitInfos (int tiersId, bool revisit, string motif)
        {
            var tiers = GetById<Tiers>(tiersId);
            // An unknown id is ignored without any error or result.
            if (tiers == null) return;
            tiers.ReVisit = revisit;
            tiers.Motif = motif;
            Update(tiers);
        }
    }
}
