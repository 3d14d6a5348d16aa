/*
 * Declares no members; it exists only as a type that can be registered and resolved.
 */
namespace Qualatra.Core.Interfaces
{
    public interface IHttpClientHandlerService
    {
    }
}
