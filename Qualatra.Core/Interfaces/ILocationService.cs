/*
 * Contract for reading the current position, and for testing whether it lies within
 * toleratedDistance (100 by default) of a latitude and longitude given as strings.
 */
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface ILocationService
    {
        Task<OperationResultsWithData> GetCurrentLocation();
        Task<OperationResults> WithinArea(string latitude, string longitude, double toleratedDistance = 100);
    }
}
