/*
 * Clears every WebView cookie, but only when the shared cookie manager reports having any.
 */
using Android.Webkit;
using Qualatra.Core.Interfaces;

namespace Qualatra.Droid.Services
{
    public class CleanMgr : ICleanMgr
    {
        public void Clean()
        {
            CookieManager cookieMgr = CookieManager.Instance;
#pragma warning disable CA1416
            if (cookieMgr.HasCookies)
            {
                // The null callback means the outcome of the removal is not observed.
                cookieMgr.RemoveAllCookies(null);
            }
#pragma warning restore CA1416
        }
    }
}
