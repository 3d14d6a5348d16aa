/*
 * Contract for license checks: whether the license is valid, a validation that returns data, a
 * LicInfos summary, and whether a given Constants.Context may be accessed.
 */
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Security
{
    public interface ILicenseManager
    {
        Task<bool> IsLicValid();
        Task<OperationResultsWithData> Validate();
        LicInfos LicenseSummary();
        Task<OperationResults> CanAccess(Constants.Context ctxt);
    }
}
