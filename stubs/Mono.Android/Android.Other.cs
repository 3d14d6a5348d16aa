// Stand-in for Mono.Android: Android.Manifest, Android.OS, Android.Runtime, Android.Graphics, Android.Views, Android.Webkit.
using System;
using System.Collections.Generic;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public class Bundle { }

    // The stand-in device has no Android version: SdkInt is 0.
    public enum BuildVersionCodes { }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => default;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color Black => new Color(unchecked((int)0xFF000000));
    }
}

namespace Android.Views
{
    // A window that is never drawn.
    public class Window
    {
        private Android.Graphics.Color statusBarColor;

        public void SetStatusBarColor(Android.Graphics.Color color) { statusBarColor = color; }
    }
}

namespace Android.Webkit
{
    public interface IValueCallback { }

    // In-memory cookie store of the stand-in web view.
    public class CookieManager
    {
        private readonly List<string> cookies = new List<string>();

        public static CookieManager Instance { get; } = new CookieManager();

        public bool HasCookies => cookies.Count > 0;

        /// <summary>
        /// The callback is ignored and clearing happens at once, unlike Android, which clears
        /// asynchronously and reports through the callback whether any cookie was removed.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) { cookies.Clear(); }
    }
}
