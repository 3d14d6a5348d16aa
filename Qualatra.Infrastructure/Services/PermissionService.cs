/*
 * Checks and, where needed, requests runtime permissions through an injected Plugin.Permissions
 * IPermissions instance, mapping the app's PermissionEnum values onto the plugin's permission
 * types. CheckStatus is the public entry point. It reads the current status via
 * GetPermissionsStatus and asks for the permission via RequestPermissionsStatus when it is not
 * already granted. When the outcome is not Granted, it shows an alert offering to open the app
 * settings. On iOS a Denied status goes straight to that alert without a new request, and the
 * injected permissions object is the only state the three methods share.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace Qualatra.Infrastructure.Services
{
    public class PermissionService : IPermissionService
    {
        /// <summary>
        /// Plugin abstraction used for every status check, every request and the settings shortcut;
        /// it is set once in the constructor and never replaced.
        /// </summary>
        private readonly IPermissions permissions;

        /// <summary>
        /// No null check is made here, so a null permissions object fails only when a method first
        /// calls through it.
        /// </summary>
        public PermissionService(IPermissions permissions)
        {
            this.permissions = permissions;
        }

        /// <summary>
        /// Reads the status without prompting the user. Each PermissionEnum case maps to one plugin
        /// permission type. Any unmatched value skips the switch and yields Unknown, which
        /// CheckStatus then treats as needing a request.
        /// </summary>
        private async Task<PermissionStatus> GetPermissionsStatus(Constants.PermissionEnum permission)
        {
            var status = PermissionStatus.Unknown;
            switch (permission)
            {
                case Constants.PermissionEnum.Calendar:
                    status = await this.permissions.CheckPermissionStatusAsync<CalendarPermission>();
                    break;
                case Constants.PermissionEnum.Camera:
                    status = await this.permissions.CheckPermissionStatusAsync<CameraPermission>();
                    break;
                case Constants.PermissionEnum.Contacts:
                    status = await this.permissions.CheckPermissionStatusAsync<ContactsPermission>();
                    break;
                case Constants.PermissionEnum.Geolocation:
                    status = await this.permissions.CheckPermissionStatusAsync<LocationPermission>();
                    break;
                case Constants.PermissionEnum.Microphone:
                    status = await this.permissions.CheckPermissionStatusAsync<MicrophonePermission>();
                    break;
                case Constants.PermissionEnum.Phone:
                    status = await this.permissions.CheckPermissionStatusAsync<PhonePermission>();
                    break;
                case Constants.PermissionEnum.Photos:
                    status = await this.permissions.CheckPermissionStatusAsync<PhotosPermission>();
                    break;
                case Constants.PermissionEnum.Reminders:
                    status = await this.permissions.CheckPermissionStatusAsync<RemindersPermission>();
                    break;
                case Constants.PermissionEnum.Sensors:
                    status = await this.permissions.CheckPermissionStatusAsync<SensorsPermission>();
                    break;
                case Constants.PermissionEnum.Sms:
                    status = await this.permissions.CheckPermissionStatusAsync<SmsPermission>();
                    break;
                case Constants.PermissionEnum.Storage:
                    status = await this.permissions.CheckPermissionStatusAsync<StoragePermission>();
                    break;
                case Constants.PermissionEnum.Speech:
                    status = await this.permissions.CheckPermissionStatusAsync<SpeechPermission>();
                    break;
                case Constants.PermissionEnum.LocationAlways:
                    status = await this.permissions.CheckPermissionStatusAsync<LocationAlwaysPermission>();
                    break;
                case Constants.PermissionEnum.LocationWhenInUse:
                    status = await this.permissions.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
                    break;
                case Constants.PermissionEnum.MediaLibrary:
                    status = await this.permissions.CheckPermissionStatusAsync<MediaLibraryPermission>();
                    break;
            }
            // Because unmatched values also give Unknown, a caller cannot tell an unmapped
            // permission apart from one the platform itself reports as Unknown.
            return status;
        }

        /// <summary>
        /// Maps each PermissionEnum value to its Plugin.Permissions type and requests it. Any value
        /// not listed here comes back as Unknown without any request being made.
        /// </summary>
        private async Task<PermissionStatus> RequestPermissionsStatus(Constants.PermissionEnum permission)
        {
            var status = PermissionStatus.Unknown;
            switch (permission)
            {
                case Constants.PermissionEnum.Calendar:
                    status = await this.permissions.RequestPermissionAsync<CalendarPermission>();
                    break;
                case Constants.PermissionEnum.Camera:
                    status = await this.permissions.RequestPermissionAsync<CameraPermission>();
                    break;
                case Constants.PermissionEnum.Contacts:
                    status = await this.permissions.RequestPermissionAsync<ContactsPermission>();
                    break;
                case Constants.PermissionEnum.Geolocation:
                    status = await this.permissions.RequestPermissionAsync<LocationPermission>();
                    break;
                case Constants.PermissionEnum.Microphone:
                    status = await this.permissions.RequestPermissionAsync<MicrophonePermission>();
                    break;
                case Constants.PermissionEnum.Phone:
                    status = await this.permissions.RequestPermissionAsync<PhonePermission>();
                    break;
                case Constants.PermissionEnum.Photos:
                    status = await this.permissions.RequestPermissionAsync<PhotosPermission>();
                    break;
                case Constants.PermissionEnum.Reminders:
                    status = await this.permissions.RequestPermissionAsync<RemindersPermission>();
                    break;
                case Constants.PermissionEnum.Sensors:
                    status = await this.permissions.RequestPermissionAsync<SensorsPermission>();
                    break;
                case Constants.PermissionEnum.Sms:
                    status = await this.permissions.RequestPermissionAsync<SmsPermission>();
                    break;
                case Constants.PermissionEnum.Storage:
                    status = await this.permissions.RequestPermissionAsync<StoragePermission>();
                    break;
                case Constants.PermissionEnum.Speech:
                    status = await this.permissions.RequestPermissionAsync<SpeechPermission>();
                    break;
                case Constants.PermissionEnum.LocationAlways:
                    status = await this.permissions.RequestPermissionAsync<LocationAlwaysPermission>();
                    break;
                case Constants.PermissionEnum.LocationWhenInUse:
                    status = await this.permissions.RequestPermissionAsync<LocationWhenInUsePermission>();
                    break;
                case Constants.PermissionEnum.MediaLibrary:
                    status = await this.permissions.RequestPermissionAsync<MediaLibraryPermission>();
                    break;
            }
            return status;
        }

        public async Task<PermissionStatus> CheckStatus(Constants.PermissionEnum permission)
        {
            var status = await this.GetPermissionsStatus(permission);

            // Set only for a Denied status off iOS. It marks that a fresh request should be made
            // even though the user already refused once.
            var displayRational = false;

            if (status == PermissionStatus.Denied)
            {
                // On iOS a refused permission is not requested again here. The user is pointed to
                // settings instead, and Denied is returned whatever they choose.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var title = ("Permission");
                    // The interpolation embeds the enum member's name, so the user sees the raw
                    // name, for example Camera.
                    var question = $"الرجاء فك تجميد الرخصة من الإعدادات لمتابعة العمل بالنظام  {permission}";
                    var positive = ("إعدادات");
                    var negative = ("إلغاء");
                    // DisplayAlert resolves to true when the positive (settings) button is tapped.
                    // The null-conditional chain gives null when there is no current application
                    // or main page, and the method then returns without any prompt.
                    var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                    if (task == null)
                        return status;
                    var result = await task;
                    if (result)
                        this.permissions.OpenAppSettings();
                    // Opening settings is not awaited and the status is not checked again, so the
                    // caller still gets the original Denied even if the user changes it there.
                    return status;
                }
                displayRational = true;
            }

            // displayRational is true only for Denied, so this exit is taken exactly when the
            // first check already reported Granted.
            if (!displayRational && status == PermissionStatus.Granted)
            {
                return status;
            }

            // Reached for any status other than Granted, including Denied off iOS. Example: Camera
            // on Android reported Denied sets displayRational, skips the Granted exit and is
            // requested again here. If the user grants it, Granted is returned at once.
            status = await this.RequestPermissionsStatus(permission);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }
            // Any non-granted request outcome ends with this settings alert, including Unknown for
            // an unmapped value. The caller receives the status from the request, not the one from
            // the earlier check.
            var requestTitle = ("Permission");
            var requestQuestion = $"الرجاء فك تجميد الرخصة من الإعدادات لمتابعة العمل بالنظام  {permission}";
            var requestPositive = ("إعدادات");
            var requestNegative = ("إلغاء");

            // This is the same prompt as the iOS branch. With no main page the status is returned
            // silently, and tapping the positive button opens the app's settings page before the
            // method returns.
            var requestTask = Application.Current?.MainPage?.DisplayAlert(requestTitle, requestQuestion, requestPositive, requestNegative);
            if (requestTask == null)
                return status;
            var requestResult = await requestTask;
            if (requestResult)
                this.permissions.OpenAppSettings();
            return status;
        }
    }
}
