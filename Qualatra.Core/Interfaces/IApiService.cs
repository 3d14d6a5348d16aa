/*
 * Contract for the remote licensing calls: sending a license request, and running an activation
 * whose result carries data.
 */
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface IApiService
    {
        Task<OperationResults> RequestLicense(LicRequest request);
        Task<OperationResultsWithData> LicenseActivation();
    }
}
