// Stand-in for Plugin.Permissions and Plugin.Permissions.Abstractions. Off-device there is no permission
// system to ask, so every check and request answers Granted, and there is no settings page to open.
using System;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Unknown, Denied, Granted }

    /// <summary>
    /// Only Camera exists here, so default(Permission) is Camera; in the plugin the enum has many
    /// members and its first is Unknown.
    /// </summary>
    public enum Permission { Camera }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission { }

    public class CalendarPermission : BasePermission { }
    public class CameraPermission : BasePermission { }
    public class ContactsPermission : BasePermission { }
    public class LocationPermission : BasePermission { }
    public class LocationAlwaysPermission : BasePermission { }
    public class LocationWhenInUsePermission : BasePermission { }
    public class MediaLibraryPermission : BasePermission { }
    public class MicrophonePermission : BasePermission { }
    public class PhonePermission : BasePermission { }
    public class PhotosPermission : BasePermission { }
    public class RemindersPermission : BasePermission { }
    public class SensorsPermission : BasePermission { }
    public class SmsPermission : BasePermission { }
    public class SpeechPermission : BasePermission { }
    public class StoragePermission : BasePermission { }

    public class PermissionsImplementation : IPermissions
    {
        private static PermissionsImplementation _current;

        public static PermissionsImplementation Current => _current ??= new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public bool OpenAppSettings() => false;

        /// <summary>On a phone this completes pending requests; here none is ever pending.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults) { }
    }
}
