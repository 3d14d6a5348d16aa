/*
 * Contract for checking or requesting a Xamarin.Essentials permission type. The constraints
 * require a BasePermission subtype with a parameterless constructor, so an implementation can
 * create an instance of it.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Qualatra.Infrastructure.Interfaces
{
    public interface IPermissionServiceEx
    {
        Task<PermissionStatus> ChkStatusAsync<TPermission>() where TPermission : BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new();
    }
}
