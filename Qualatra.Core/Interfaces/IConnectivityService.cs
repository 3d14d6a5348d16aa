/*
 * Contract exposing one read-only flag that tells whether a connection is currently available.
 */
namespace Qualatra.Core.Services
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }
    }
}
