/*
 * Answers whether the device has internet by reading Xamarin.Essentials connectivity fresh on each
 * query, with no cached state.
 */
using Qualatra.Core.Services;
using Xamarin.Essentials;

namespace Qualatra.Infrastructure.Services
{
    public class ConnectivityService : IConnectivityService
    {
        public ConnectivityService()
        {
            Connectivity.ConnectivityChanged += (o, e) =>
            {
                _ = e.NetworkAccess;
                _ = e.ConnectionProfiles;
            };
        }
        /// <summary>
        /// Any access short of full Internet, such as Local or ConstrainedInternet, yields false.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}
