/*
 * Backs the About page: it shows the app name, version, a short device tag and license details,
 * and lets an admin send a license request or trigger activation. Load fills the page from the
 * license manager and secure storage. A request made on the activation form comes back through
 * navigation parameters into UpdateData, which sends it, saves it as JSON and stamps the time.
 * Request sending and activation each keep their own time stamp in secure storage, and
 * ValidatePermission uses it to refuse a repeat within a few minutes. After each request or
 * activation attempt, the page re-reads the saved request from storage (or reruns Load).
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Xamarin.Essentials;
namespace Qualatra.ViewModels
{
    public class AboutPageViewModel : NavigationViewModel
    {
        private readonly ILicenseManager LicenseManager;
        private readonly IApiService ApiService;
        private readonly IUserManagerService UserManager;
        /// <summary>
        /// Stamps are written with FormatDatePermis and read back with this format; the two strings
        /// match, so ParseExact in ValidatePermission can read what UpdateDtPermission wrote.
        /// </summary>
        private const string FormatReport = "yyyyMMddHHmm";
        private readonly IConnectivityService ConnectivityService;
        private readonly INotifUserService NotifUserService;
        private bool locActivated;
        public bool LicActivated { get => locActivated; set => SetProperty(ref locActivated, value, nameof(LicActivated)); }
        private bool reqDisplayed;
        public bool IsRequest { get => reqDisplayed; set => SetProperty(ref reqDisplayed, value, nameof(IsRequest)); }
        private string appName;
        public string AppName { get => appName; set => SetProperty(ref appName, value, nameof(AppName)); }
        private string appVersion;
        public string VersionString { get => appVersion; set => SetProperty(ref appVersion, value, nameof(VersionString)); }
        private string device;
        public string Device { get => device; set => SetProperty(ref device, value, nameof(Device)); }
        private LicRequest licRequest;
        public LicRequest LicRequest { get => licRequest; set => SetProperty(ref licRequest, value, nameof(LicRequest)); }
        private LicInfos licInfos;
        public LicInfos LicenseInfos { get => licInfos; set => SetProperty(ref licInfos, value, nameof(LicenseInfos)); }
        private const string FormatDatePermis = "yyyyMMddHHmm";
        private bool loaded;
        public bool Loaded { get => loaded; set => SetProperty(ref loaded, value, nameof(Loaded)); }
        private DelegateCommand<string> goToWebSiteCommand;
        public DelegateCommand<string> GoToWebSiteCommand => goToWebSiteCommand ?? (goToWebSiteCommand = new DelegateCommand<string>(LaunchWebSite));
        /// <summary>
        /// The command parameter must be an absolute URI string, or the Uri constructor throws.
        /// </summary>
        private void LaunchWebSite(string url) => Launcher.OpenAsync(new System.Uri(url));
        /// <summary>The settings, for the company site (SiteWeb) that the page offers once it is set.</summary>
        public Qualatra.Core.IAppSettings Settings => AppSettings;
        /// <summary>
        /// Only parameters carrying DataParam, which holds the request the activation form returns,
        /// lead on to UpdateData; navigation without it leaves the page as Load built it.
        /// </summary>
        protected override async void CollectData(INavigationParameters parameters)
        {
            if (parameters.Any() && parameters.ContainsKey(Constants.DataParam))
            {
                await UpdateData((LicRequest)parameters[Constants.DataParam]);
            }
        }
        /// <summary>
        /// Steps run in order: throttle check on the request stamp, send off the UI thread, persist
        /// on success, then refresh from storage. LoadSavedData replaces LicRequest with the stored
        /// copy, and on failure that is the last request saved with success, not the one just
        /// tried.
        /// </summary>
        async Task UpdateData(LicRequest licRequest)
        {
            string reqSaved = await SecureStorage.GetAsync(FName);
            // With no stamp yet, the throttle is skipped, so a first request is always sent.
            if (reqSaved.HasValue(1) && !ValidatePermission(reqSaved))
            {
                return;
            }
            LicRequest = licRequest;
            using (NotifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                var opR = await Task.Run(() => ApiService.RequestLicense(licRequest));
                if (opR.Success)
                {
                    await UpdateSecureStorage();
                }
                else
                {
                    await NotifUserService.DisplayDialogAsync(Constants.LicenseActivation, opR.GetAllMessagesFormatted());
                }
                await LoadSavedData();
                // The request panel shows only while a saved request exists and the license is
                // still not active.
                IsRequest = (await SecureStorage.GetAsync(Constants.PrefsRequestContent)).HasValue(1) && !LicActivated;
            }
        }

        /// <summary>
        /// Minutes within which a second request or activation is refused; ValidatePermission
        /// compares against it.
        /// </summary>
        private double timeActivationRquestMaxThreshholdRequestSendingInMinutes = 5;
        public AboutPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            NotifUserService = dependencyAg.NotifUserService;
            LicenseManager = dependencyAg.LicenseManager;
            ApiService = dependencyAg.ApiService;
            UserManager = dependencyAg.UserManager;
            ConnectivityService = dependencyAg.ConnectivityService;
            Title = "About";
        }
        public override async void Load()
        {
            // Validation runs first because IsRequest below depends on LicActivated.
            var validation = await LicenseManager.Validate();
            LicActivated = validation.Success;

            // A missing key returns null, which fails the pattern match, so IsRequest stays false.
            IsRequest = (await SecureStorage.GetAsync(Constants.PrefsRequestContent) is string reqL && reqL.HasValue(1)) && !LicActivated;
            AppName = AppInfo.Name;
            VersionString = AppInfo.VersionString;

            // LoadSavedData runs before the summary so LicRequest is ready for
            // DisplayActivationForm; Loaded is set last, once every property is filled.
            Device = await GetDeviceId();

            await LoadSavedData();
            LicenseInfos = LicenseManager.LicenseSummary();

            Loaded = true;
        }
        #region  Activation

        private DelegateCommand displayActivationFormCommand;
        public DelegateCommand DisplayActivationFormCommand => displayActivationFormCommand ?? (displayActivationFormCommand = new DelegateCommand(DisplayActivationForm));

        /// <summary>
        /// Emulators and simulators are turned away silently; only physical, connected devices with
        /// an admin signed in reach the form. A request restored from storage is passed along under
        /// DataParam; with none, the form opens without parameters.
        /// </summary>
        protected async void DisplayActivationForm()
        {
            if (DeviceInfo.DeviceType != DeviceType.Physical)
            {
                return;
            }
            if (!ConnectivityService.IsConnected)
            {
                NotifUserService.DisplayToast(Constants.TitleConnection, Constants.TitleDisconnectedState);
                return;
            }
            if (await RequestLicense() == true)
            {
                if ((LicRequest == null))
                {
                    await NavigationService.NavigateAsync(Pages.ActivationFormPage, useModalNavigation: false, animated: UseAnimation);
                    return;
                }
                INavigationParameters paramListing = new NavigationParameters { { Constants.DataParam, LicRequest } };
                await NavigationService.NavigateAsync(Pages.ActivationFormPage, paramListing, useModalNavigation: false, animated: UseAnimation);
            }
        }
        private async Task<OperationResultsWithData> ActValidation()
        {
            return await ApiService.LicenseActivation();
        }


        #endregion
        #region Secure Storage

        // Secure-storage keys of the request and activation stamps; each holds its own name.
        private string FName = "FPageVmKey";
        private string ActivationKey = "ActvVmKey";

        /// <summary>
        /// Gives the last five characters of the stored uuid in upper case, e.g. "abcdef123" gives
        /// "EF123"; shorter ids are only upper-cased and a missing one gives an empty string.
        /// </summary>
        private async Task<string> GetDeviceId()
        {
            if (await SecureStorage.GetAsync(Constants.uuid) is string st && st.HasValue(1))
            {
                return st.Length > 5 ? st.Substring(st.Length - 5).ToUpper() : st.ToUpper();
            }
            return string.Empty;
        }

        private DelegateCommand copyActivationCommand;
        public DelegateCommand CopyActivationCommand => copyActivationCommand ?? (copyActivationCommand = new DelegateCommand(CopyActivation));

        /// <summary>
        /// Checks run cheapest first: device type and admin rights, then the activation throttle,
        /// then connectivity, before any network call.
        /// </summary>
        private async void CopyActivation()
        {
            if (DeviceInfo.DeviceType != DeviceType.Physical || !await RequestLicense())
            {
                return;
            }
            string reqSaved = await SecureStorage.GetAsync(ActivationKey);
            if (reqSaved.HasValue(1) && !ValidatePermission(reqSaved))
            {
                return;
            }
            if (!ConnectivityService.IsConnected)
            {
                NotifUserService.DisplayToast(Constants.TitleConnection, Constants.TitleDisconnectedState);
                return;
            }
            using (NotifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                var opR = await Task.Run(() => ActValidation());
                // The stamp is written before the result is checked, so a failed attempt also
                // blocks retries for the threshold period.
                await UpdateDtPermission(ActivationKey);
                if (!opR.Success)
                {
                    NotifUserService.DisplayToast(Constants.LicenseActivation, opR.GetAllMessagesFormatted());
                    return;
                }
                // Today's local midnight converted to UTC; east of UTC this falls on the previous
                // calendar day, e.g. midnight at UTC+2 becomes 22:00 the day before.
                string dtMofdified = DateTime.Today.ToUniversalTime().ToString(Constants.FrmtDateVal, CultureInfo.InvariantCulture);
                await SecureStorage.SetAsync(Constants.Sdt, dtMofdified);
                // Rerunning Load re-validates the license so LicActivated, IsRequest and
                // LicenseInfos reflect the new activation.
                Load();
            }
        }
        /// <summary>
        /// Shows the admin-required dialog and returns false when no admin is connected; both
        /// activation paths call it as their gate.
        /// </summary>
        private async Task<bool> RequestLicense()
        {
            if (!UserManager.IsAdminConnected)
            {
                await NotifUserService.DisplayDialogAsync(Constants.LicenseActivation, Constants.AdminModeRequired);
                return false;
            }
            return true;
        }
        private DelegateCommand displayExtraInfosCommand;
        public DelegateCommand DisplayExtraInfosCommand => displayExtraInfosCommand ?? (displayExtraInfosCommand = new DelegateCommand(InfosDisplay));
        /// <summary>
        /// Shows the same five-character tag as Device, read again from storage, in a toast shown
        /// for four seconds.
        /// </summary>
        private async void InfosDisplay()
        {
            string privTitle = Constants.InfosTitle;
            string reqst = await GetDeviceId();
            NotifUserService.DisplayToast(privTitle, reqst, Constants.NotifType.NtNormal, durationMillis: 4000);
        }

        /// <summary>
        /// Returns false and shows a toast if the stamp is no more than the threshold old. With a
        /// five-minute threshold, a stamp three minutes old is refused and one six minutes old
        /// passes.
        /// </summary>
        private bool ValidatePermission(string prefsSavedReport)
        {
            DateTime date = DateTime.ParseExact(prefsSavedReport, FormatReport, CultureInfo.InvariantCulture);
            TimeSpan diff = DateTime.Now - date;
            if (diff.TotalMinutes <= timeActivationRquestMaxThreshholdRequestSendingInMinutes)
            {
                NotifUserService.DisplayToast(Constants.LicenseActivation, Constants.TryAgainLater);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the request as JSON under PrefsRequestContent, then starts the throttle window by
        /// stamping FName.
        /// </summary>
        private async Task UpdateSecureStorage()
        {
            string requestString = JsonConvert.SerializeObject(LicRequest);
            await SecureStorage.SetAsync(Constants.PrefsRequestContent, requestString);
            await UpdateDtPermission(FName);
        }

        /// <summary>
        /// An empty or missing entry leaves LicRequest untouched; JSON that fails to parse sets it
        /// to null, so DisplayActivationForm then opens the form without parameters.
        /// </summary>
        private async Task LoadSavedData()
        {
            string reqSaved = await SecureStorage.GetAsync(Constants.PrefsRequestContent);
            if (!reqSaved.HasValue(1))
            {
                return;
            }
            try
            {
                LicRequest = JsonConvert.DeserializeObject<LicRequest>(reqSaved);
            }
            catch
            {
                LicRequest = null;
            }
        }

        private async Task UpdateDtPermission(string key)
        {
            // Local time is stored, matching the DateTime.Now that ValidatePermission subtracts it
            // from.
            await SecureStorage.SetAsync(key, DateTime.Now.ToString(FormatDatePermis));
        }
        #endregion
    }
}
