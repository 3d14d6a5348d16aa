// Stand-in for Mono.Android: where the stand-in device keeps its files (the app's data folder).
using System;
using System.IO;

namespace Android.Runtime
{
    internal static class DataFolder
    {
        // The folder named by QUALATRA_DATA, else one under the user's local app data.
        internal static string Root
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("QUALATRA_DATA");
                return string.IsNullOrEmpty(dir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Qualatra")
                    : dir;
            }
        }

        internal static string Sub(params string[] parts)
        {
            var dir = Root;
            foreach (var part in parts)
            {
                if (!string.IsNullOrEmpty(part)) { dir = Path.Combine(dir, part); }
            }
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
