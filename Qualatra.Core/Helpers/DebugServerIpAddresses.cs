/*
 * Exposes one public, writable static string shared by the whole process.
 */
namespace Qualatra.Core.Helpers
{
    public static class DebugServerIpAddresses
    {
        public static string Current = "192.168.8.10";
    }
}
