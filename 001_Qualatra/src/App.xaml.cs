using Prism.Ioc;
using Prism.Plugin.Popups;
using System;
using System.Threading.Tasks;
using Qualatra.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Qualatra.Core.CoreConstants;
using Application = Xamarin.Forms.Application;

namespace Qualatra
{
    public partial class App : Prism.DryIoc.PrismApplication
    {
        public App() : this(null) { }

        public App(Prism.IPlatformInitializer initializer) : base(initializer)
        {
            Application.Current.RequestedThemeChanged += (s, a)
                       => MainThread.BeginInvokeOnMainThread(() => { });

            // On Android the window resizes when the keyboard opens, so inputs stay visible above
            // it.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnStart()
        {
            // Starting runs the same steps as resuming, so the theme is applied and the handler
            // subscribed on first launch too.
            OnResume();
        }

        protected override void OnResume()
        {
            base.Container.Resolve<Core.Interfaces.ITheTheme>().SetTheme();
            // This pairs with the removal in OnSleep. Each resume adds the handler once because
            // every sleep takes it off, so it never stacks.
            base.RequestedThemeChanged += OnRequestedThemeChanged;
        }

        private void OnRequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() => { });
        }

        protected override void OnSleep()
        {
            base.Container.Resolve<Core.Interfaces.ITheTheme>().SetTheme();
            base.RequestedThemeChanged -= OnRequestedThemeChanged;
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();
            // ConfigureAwait(true) resumes on the UI thread, which navigation requires.
            await Task.Delay(500).ConfigureAwait(true);

            await NavigateToFirstPage();
        }

        private async Task NavigateToFirstPage()
        {
            var nva = await NavigationService
                .NavigateAsync(nameof(MainView), "m", useModalNavigation: true, animated: false)
                .ConfigureAwait(true);

            // A failed navigation result is shown as a toast instead of throwing.
            if (!nva.Success)
                Utilities.MessageHelper.ToastResult(nva);
        }

        public static DryIoc.IContainer AppContainer { get; set; }
    }
}
