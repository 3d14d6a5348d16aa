/*
 * Boots the Android side of a Xamarin.Forms app built on Prism. AndroidInitializer maps core
 * interfaces to Android implementations in the container. MainActivity, the launcher, forces a
 * process-wide culture, initializes the UI and plugin libraries, requests storage and Bluetooth
 * permissions, then loads the Forms App with that initializer. Permission results are forwarded to
 * both permission plugins before the base handler. ToolkitBootstrapper separately wraps the
 * Community Toolkit's init call.
 */
#pragma warning disable

namespace App.Licensing
{
    internal sealed class ToolkitBootstrapper
    {
        public void InitializeToolkit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
namespace Qualatra.Droid
{
    using System.Globalization;
    using System.Threading;
    using Acr.UserDialogs;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using FFImageLoading.Forms.Platform;
    using Plugin.CurrentActivity;
    using Plugin.Permissions;
    using Prism;
    using Prism.Ioc;
    using Qualatra.Core;
    using Qualatra.Core.Interfaces;
    using Qualatra.Core.Security;
    using Qualatra.Core.Services;
    using Qualatra.Droid.Printers;
    using Qualatra.Droid.Security;
    using Qualatra.Droid.Services;
    using Qualatra.Infrastructure.Printers;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using P42.Utils.Droid;

    public class AndroidInitializer : IPlatformInitializer
    {


        /// <summary>
        /// RegisterSingleton shares one instance per container, while Register builds a new
        /// instance on every resolve, so Blue2Th, HttpClientHandlerService and CleanMgr objects are
        /// never shared between consumers.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IFileHelper, FileHelper>();
            containerRegistry.Register<IBlue2Th, Blue2Th>();
            containerRegistry.RegisterSingleton<ILicenseManager, LicenseManager>();
            containerRegistry.RegisterSingleton<IBluetoothPrinter, BluetoothPrinter>();
            containerRegistry.RegisterSingleton<INetworkPrinter, NetworkPrinter>();
            containerRegistry.RegisterSingleton<IFilePrinter, FilePrinter>();
            containerRegistry.Register<IHttpClientHandlerService, HttpClientHandlerService>();
            containerRegistry.Register<ICleanMgr, CleanMgr>();
        }
    }

    [Activity(Label = "Qualatra", Icon = "@drawable/ic_launcher", Theme = "@style/LaunchTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, Exported = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Null until the first OnCreate runs.
        /// </summary>
        internal static MainActivity Instance { get; private set; }
        /// <summary>
        /// The culture keeps the fr-FR name, but its number and date formats are replaced by fresh
        /// objects, so 1234.5 formatted with "N" gives "1,234.50" rather than the French format.
        /// Setting both the thread defaults and the current thread covers this thread and threads
        /// created later.
        /// </summary>
        void SetCultureInfo()
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture("fr-FR");
            var nfi = new NumberFormatInfo();
            nfi.CurrencyDecimalSeparator = ".";
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberDecimalDigits = 2;
            nfi.CurrencyDecimalDigits = 2;
            nfi.CurrencyGroupSeparator = ",";
            culture.NumberFormat = nfi;
            culture.DateTimeFormat = new System.Globalization.DateTimeFormatInfo() { DateSeparator = "/" };
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs first so the culture is in place before Forms and the App start.
            SetCultureInfo();

            Instance = this;
            // Replaces the manifest's LaunchTheme before base.OnCreate builds the window, so the
            // window uses MainTheme.
            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(savedInstanceState);

            XamEffects.Droid.Effects.Init();
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Xamarin.Forms only honours these flags when they are set before Forms.Init.
            Xamarin.Forms.Forms.SetFlags("Brush_Experimental", "Expander_Experimental", "IndicatorView_Experimental");
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            FormsMaterial.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            Xamarin.FormsGoogleMaps.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            CachedImageRenderer.Init(true);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // The request is not awaited, so the App loads while the dialog is pending, and
            // answers arrive in OnRequestPermissionsResult with request code 0.
            RequestPermissions(new[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.Bluetooth }, 0);

            // Runs after the plugin setup above, handing the App the Android registrations.
            LoadApplication(new App(new AndroidInitializer()));

            var application = Xamarin.Forms.Application.Current as Xamarin.Forms.Application;
            // Resize makes the page shrink above the soft keyboard instead of panning.
            application.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            Window?.SetStatusBarColor(Android.Graphics.Color.Black);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Each result goes to both plugins, whatever its request code, so requests made
            // through either plugin can complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

}
