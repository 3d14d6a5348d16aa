/*
 * Forwards permission status checks and requests to the static Xamarin.Essentials Permissions API
 * behind the IPermissionServiceEx interface.
 */
using System.Threading.Tasks;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Qualatra.Infrastructure.Services
{
    public class PermissionServiceEx : IPermissionServiceEx
    {
        /// <summary>
        /// Reads the current status only and does not prompt the user.
        /// </summary>
        public async Task<PermissionStatus> ChkStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return await Permissions.CheckStatusAsync<TPermission>();
        }

        /// <summary>
        /// May show the platform's permission prompt before returning the resulting status.
        /// </summary>
        public async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return await Permissions.RequestAsync<TPermission>();
        }
    } 
}
