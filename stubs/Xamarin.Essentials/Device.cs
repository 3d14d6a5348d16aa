// Stand-in for Xamarin.Essentials (MainThread, AppInfo, DeviceInfo, Launcher, Share, FilePicker, maps, Permissions):
// headless, the main thread is the caller's, app facts come from the entry assembly, device kind from QUALATRA_DEVICE_TYPE (Physical/Virtual), else the CPU flags,
// nothing is launched (an address to open is written to the console), shared files are copied to the data folder's Share folder, and no file is picked.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Runs the action at once on the calling thread, before the call returns, whereas
    /// Xamarin.Essentials queues it to the UI thread unless the caller is already on that thread.
    /// </summary>
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public static class AppInfo
    {
        static AssemblyName App => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();
        public static string Name => App.Name;
        public static string VersionString => App.Version?.ToString();
        /// <summary>
        /// Does nothing here; Xamarin.Essentials opens the app's page in the system settings.
        /// </summary>
        public static void ShowSettingsUI() { }
    }

    public enum DeviceType { Unknown, Physical, Virtual }

    public static class DeviceInfo
    {
        public static DeviceType DeviceType
        {
            get
            {
                if (Enum.TryParse(Environment.GetEnvironmentVariable("QUALATRA_DEVICE_TYPE"), out DeviceType kind)) return kind;
                const string cpuinfo = "/proc/cpuinfo";
                if (!File.Exists(cpuinfo)) return DeviceType.Unknown;
                return File.ReadLines(cpuinfo).Any(l => l.StartsWith("flags") && l.Split(' ').Contains("hypervisor"))
                    ? DeviceType.Virtual : DeviceType.Physical;
            }
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launch] {uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            var dir = Path.Combine(FileSystem.AppDataDirectory, "Share");
            Directory.CreateDirectory(dir);
            System.IO.File.Copy(request.File.FullPath, Path.Combine(dir, Path.GetFileName(request.File.FullPath)), true);
            return Task.CompletedTask;
        }
    }

    public class FilePickerFileType
    {
        public static FilePickerFileType Images { get; } = new FilePickerFileType();
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
        public string PickerTitle { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
    }

    public static class FilePicker
    {
        /// <summary>
        /// Always gives null, the value Xamarin.Essentials returns when the user cancels, so
        /// callers treat every pick as cancelled.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult<FileResult>(null);
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum NavigationMode { None, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class LocationExtensions
    {
        /// <summary>
        /// Completes at once without opening any maps app, unlike Xamarin.Essentials.
        /// </summary>
        public static Task OpenMapsAsync(this Location location, MapLaunchOptions options) => Task.CompletedTask;
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();
    }
}
