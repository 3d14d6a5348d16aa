/*
 * Data service for tiers balances. It checks a maximum balance for a piece or for a transaction,
 * and recalculates situations for all tiers, for one tiers, or for a list of tiers ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;

namespace Qualatra.Core.Interfaces
{
    public interface ISituationService : IDataService
    {
        OperationResults CheckSoldeMax(ForSoldeInfos infos);
        OperationResults CheckTiersSoldeMax(ForSoldeTransactInfos infos);
        Task SituationCalcAll();
        Task SituationCalc(int tiersId);
        Task SituationCalc(IList<int> tiersIds);
    }
}
