/*
 * Tiers data service that mirrors the product one. It finds one tiers by codes or by keyword from
 * TiersSearchParams, returning the match and the candidates through out parameters. It counts and
 * lists tiers from the same parameters, with or without sorting, and records revisit infos.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface ITiersDataServiceEx : IDataService
    {
        OperationResults FindOneByCodes(TiersSearchParams tsp, out Tiers tiers, out IList<Tiers> lstTiers);
        int Count(TiersSearchParams psp);
        IEnumerable<Tiers> GetTiers(TiersSearchParams tiersSearchParams, Expression<Func<Tiers, object>> orderBy, Constants.Sorted sort);
        IEnumerable<Tiers> GetTiers(TiersSearchParams tiersSearchParams);
        OperationResults FindOneByKeyword(TiersSearchParams tsp, out Tiers tiers, out IList<Tiers> lstTiers);
        /// <summary>
        /// Takes a revisit flag and a motif for the tiers with the given id.
        /// </summary>
        void UpdateRevisitInfos(int tiersId, bool revisit, string motif);
    }
}
