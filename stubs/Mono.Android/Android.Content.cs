// Stand-in for Mono.Android: Android.Content (Context) and Android.Content.PM (enums used by MainActivity).
using System;
using Android.Bluetooth;
using Android.Runtime;

namespace Android.Content
{
    public class Context
    {
        public const string BluetoothService = "bluetooth";

        public object GetSystemService(string name)
        {
            // Only the Bluetooth service exists here; any other name gives null, where Android
            // returns that service.
            return name == BluetoothService ? new BluetoothManager() : null;
        }

        // The app's external files folder: <data folder>/external/files[/type].
        public Java.IO.File GetExternalFilesDir(string type)
        {
            return new Java.IO.File(DataFolder.Sub("external", "files", type));
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 1 << 0,
        ScreenSize = 1 << 1
    }
}
