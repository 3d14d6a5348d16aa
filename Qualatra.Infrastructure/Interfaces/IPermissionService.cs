/*
 * Contract returning the Plugin.Permissions status of a permission named by a
 * Constants.PermissionEnum value.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Interfaces
{
    public interface IPermissionService
    {
        Task<PermissionStatus> CheckStatus(Constants.PermissionEnum permission);
    }
}
