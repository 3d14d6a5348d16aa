/*
 * Sets up the Prism application on DryIoc, drives its lifecycle and fills the container. The
 * constructor lets the base class build the container, subscribes a theme-change lambda, and sets
 * Android's keyboard resize mode. OnStart hands off to OnResume, which reapplies the theme through
 * the ITheTheme singleton and subscribes OnRequestedThemeChanged; OnSleep reapplies the theme and
 * removes that handler again. OnInitialized loads the XAML, awaits InitializeAsync, pauses 500 ms
 * and then navigates to the dashboard. RegisterTypes maps plugin instances, singleton services,
 * per-resolve strategies and validators, and page-to-view-model pairs, a few of them under keys
 * from Pages.
 */
using Acr.UserDialogs;
using AutoMapper;
using Diacritics;
using FluentValidation;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Plugin.Popups;
using System;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Interfaces.Synch;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Printers;
using Qualatra.Infrastructure.Services;
using Qualatra.Infrastructure.Services.Data;
using Qualatra.Infrastructure.Services.synch;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Infrastructure.Views;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static Qualatra.Core.Helpers.Constants;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

// Every XAML file of the app is compiled by XamlC.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Qualatra
{
    public partial class App : Prism.DryIoc.PrismApplication
    {
        /// <summary>
        /// Passes null for the platform initializer, so only the registrations made in
        /// RegisterTypes are available.
        /// </summary>
        public App() : this(null) { }

        /// <summary>
        /// The Prism base constructor builds the container and calls RegisterTypes and then
        /// OnInitialized, so Container is usable by the time the body below runs.
        /// </summary>
        public App(Prism.IPlatformInitializer initializer) : base(initializer)
        {
            // This lambda is never removed, so it stays subscribed for the app's whole lifetime,
            // unlike OnRequestedThemeChanged, which is added and removed with resume and sleep.
            Application.Current.RequestedThemeChanged += (s, a)
                       => MainThread.BeginInvokeOnMainThread(() => { });

            // On Android the window resizes when the keyboard opens, so inputs stay visible above
            // it.
            On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnStart()
        {
            // Starting runs the same steps as resuming, so the theme is applied and the handler
            // subscribed on first launch too.
            OnResume();
        }

        protected override void OnResume()
        {
            // ITheTheme is registered as a singleton, so every resume reapplies the theme through
            // the same instance.
            base.Container.Resolve<Core.Interfaces.ITheTheme>().SetTheme();
            // This pairs with the removal in OnSleep. Each resume adds the handler once because
            // every sleep takes it off, so it never stacks.
            base.RequestedThemeChanged += OnRequestedThemeChanged;
        }

        /// <summary>
        /// Raised only between a resume and the next sleep, since only then is it subscribed.
        /// </summary>
        private void OnRequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() => { });
        }

        protected override void OnSleep()
        {
            base.Container.Resolve<Core.Interfaces.ITheTheme>().SetTheme();
            // While the app is asleep, system theme changes reach only the constructor's lambda;
            // the next OnResume applies the theme again.
            base.RequestedThemeChanged -= OnRequestedThemeChanged;
        }

        /// <summary>
        /// Because the override is async void, the base class regains control at the first await
        /// while startup carries on, and an exception thrown here is not passed back to it.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Loads App.xaml, so the application resources exist before startup runs and before
            // any page is built.
            InitializeComponent();
            // Database, settings and device id (App.Startup.xaml.cs) come before the first page.
            await InitializeAsync().ConfigureAwait(true);
            // ConfigureAwait(true) resumes on the UI thread, which navigation requires.
            await Task.Delay(500).ConfigureAwait(true);

            // Runs only after InitializeAsync has completed.
            await NavigateToFirstPage();
        }

        /// <summary>
        /// Called only from OnInitialized, so this first navigation happens once for each app
        /// instance.
        /// </summary>
        private async Task NavigateToFirstPage()
        {
            // The path "NavigationPage/DashboardPage" makes the dashboard the root inside a
            // navigation page.
            var navigationResult = await NavigationService
                .NavigateAsync(Pages.NavigationPage + "/" + Pages.DashboardPage, null, useModalNavigation: false, animated: false)
                .ConfigureAwait(true);

            // A failed navigation result is shown as a toast instead of throwing.
            if (!navigationResult.Success)
                Utilities.MessageHelper.ToastResult(navigationResult);
        }

        /// <summary>
        /// The app's services, validators and pages. Platform services come from the platform
        /// initializer (AndroidInitializer).
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Plugins
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            // RegisterInstance hands out the very object given, so every resolve of these plugin
            // interfaces shares the plugin's own current instance.
            containerRegistry.RegisterInstance<IPermissions>(PermissionsImplementation.Current);
            containerRegistry.RegisterInstance<IMessaging>(CrossMessaging.Current);
            containerRegistry.RegisterInstance<IGeolocator>(CrossGeolocator.Current);
            containerRegistry.RegisterSingleton<IDiacriticsMapper, DefaultDiacriticsMapper>();
            // The mapper is built once here; that same IMapper serves every resolve, including the
            // mapping of products into DispoInfos in PieceEditPageViewModel.
            containerRegistry.RegisterInstance<IMapper>(MappingProfile.InitializeAutoMapper().CreateMapper());
            // Adds popup navigation, so the Pop pages below can be opened through
            // NavigationService like ordinary pages.
            containerRegistry.RegisterPopupNavigationService();

            // Core
            containerRegistry.RegisterSingleton<IPrefsService, PrefsService>();
            // Being a singleton, the settings object filled by LoadAllSettings at startup is the
            // instance every later resolve receives.
            containerRegistry.RegisterSingleton<Core.IAppSettings, AppSettings>();
            containerRegistry.RegisterSingleton<ITheTheme, TheTheme>();

            // Infrastructure
            containerRegistry.Register<IDependencyAg, DependencyAg>();
            // The startup code resolves this singleton to show database errors, so it must be
            // registered before OnInitialized runs.
            containerRegistry.RegisterSingleton<INotifUserService, NotifUserService>();
            containerRegistry.RegisterSingleton<IPermissionService, PermissionService>();
            containerRegistry.RegisterSingleton<IPermissionServiceEx, PermissionServiceEx>();
            // InitDatabase runs once on this single instance during startup.
            containerRegistry.RegisterSingleton<IDatabaseManager, DatabaseManager>();
            containerRegistry.RegisterSingleton<IUserManagerService, UserManagerService>();
            containerRegistry.RegisterSingleton<IConnectivityService, ConnectivityService>();
            containerRegistry.RegisterSingleton<ICommunicationService, CommunicationService>();
            containerRegistry.RegisterSingleton<ILocationService, LocationService>();
            containerRegistry.RegisterSingleton<IApiService, ApiService>();
            containerRegistry.RegisterSingleton<IFtpService, FtpService>();
            containerRegistry.RegisterSingleton<IDropBoxService, DropBoxService>();
            containerRegistry.RegisterSingleton<IDataImporter, DataImporter>();
            containerRegistry.RegisterSingleton<ISynchService, SynchService>();
            containerRegistry.RegisterSingleton<ISyncherService, SyncherService>();
            containerRegistry.RegisterSingleton<IPrintReports, PrintReports>();
            containerRegistry.RegisterSingleton<IPrintingService, PrintingService>();
            containerRegistry.RegisterSingleton<IShareService, ShareService>();

            // Data services
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<ITiersDataServiceEx, TiersDataServiceEx>();
            containerRegistry.RegisterSingleton<IPieceDataService, PieceDataService>();
            containerRegistry.RegisterSingleton<IInventaireDataService, InventaireDataService>();
            containerRegistry.RegisterSingleton<ISituationService, SituationService>();
            containerRegistry.RegisterSingleton<IStockService, StockService>();
            containerRegistry.RegisterSingleton<IProduitDataServiceEx, ProduitDataServiceEx>();
            containerRegistry.RegisterSingleton<IPieceTypeDataService, PieceTypeDataService>();

            // Synchronisation strategies
            containerRegistry.Register<IPieceSynchStrategy, PieceSynchStrategy>();
            // These strategies use Register rather than RegisterSingleton, so each resolve gives a
            // new instance with no state carried between syncs.
            containerRegistry.Register<ITransactSynchStrategy, TransactSynchStrategy>();
            containerRegistry.Register<IInvsSynchStrategy, InvsSynchStrategy>();
            containerRegistry.Register<IVisiteSynchStrategy, VisiteSynchStrategy>();
            containerRegistry.Register<ITiersSynchStrategy, TiersSynchStrategy>();
            containerRegistry.Register<IProductSynchStrategy, ProductSynchStrategy>();
            containerRegistry.Register<IChargSynchStrategy, ChargSynchStrategy>();

            // Validators
            containerRegistry.Register<IValidator<Piece>, PieceValidator>();
            // Registered by their concrete class, so they resolve only when asked for as that
            // class; only PieceValidator, just above, is bound to IValidator<Piece>.
            containerRegistry.Register<PieceDetailValidator>();
            containerRegistry.Register<ProduitValidator>();
            containerRegistry.Register<TiersValidator>();
            containerRegistry.Register<TransactValidator>();
            containerRegistry.Register<VisiteValidator>();
            containerRegistry.Register<InventaireValidator>();
            containerRegistry.Register<InvDetailValidator>();
            containerRegistry.Register<RequestValidator>();

            // Pages
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // With no name argument, Prism registers each page under its class name, and
            // navigation paths such as the startup one are matched against those names.
            containerRegistry.RegisterForNavigation<DashboardPage, DashboardPageViewModel>();
            containerRegistry.RegisterForNavigation<AboutPage, AboutPageViewModel>();
            containerRegistry.RegisterForNavigation<ActivationFormPage, ActivationFormPageViewModel>();
            containerRegistry.RegisterForNavigation<AdvSettingsPage, AdvSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<ConfigsLstPage, ConfigsLstPageViewModel>();
            containerRegistry.RegisterForNavigation<PopBackupsPage, PopBackupsPageViewModel>();
            containerRegistry.RegisterForNavigation<StatistiquesPage, StatistiquesPageViewModel>();
            containerRegistry.RegisterForNavigation<SynthesesMenuPage, SynthesesMenuPageViewModel>();
            containerRegistry.RegisterForNavigation<SynthesesPage, SynthesesPageViewModel>();

            containerRegistry.RegisterForNavigation<ProduitsListingPage, ProduitsListingPageViewModel>();
            containerRegistry.RegisterForNavigation<ProduitInfosPage, ProduitInfosPageViewModel>();
            containerRegistry.RegisterForNavigation<ProduitEditPage, ProduitEditPageViewModel>();
            containerRegistry.RegisterForNavigation<ProduitFinderPage, ProduitFinderPageViewModel>();

            containerRegistry.RegisterForNavigation<TiersListingPage, TiersListingPageViewModel>();
            containerRegistry.RegisterForNavigation<TiersMapPage, TiersMapPageViewModel>();
            containerRegistry.RegisterForNavigation<TiersFinderPage, TiersFinderPageViewModel>();
            containerRegistry.RegisterForNavigation<TiersEditPage, TiersEditPageViewModel>();
            // Tiers display uses the generic ShowEntityViewModel<Tiers> instead of a view model of
            // its own.
            containerRegistry.RegisterForNavigation<TiersShowPage, ShowEntityViewModel<Tiers>>();

            containerRegistry.RegisterForNavigation<PieceJournalPage, PieceJournalPageViewModel>();
            containerRegistry.RegisterForNavigation<PieceEditPage, PieceEditPageViewModel>();
            containerRegistry.RegisterForNavigation<PieceShowPage, PieceShowPageViewModel>();
            containerRegistry.RegisterForNavigation<PieceDetailEditPage, PieceDetailEditPageViewModel>();
            containerRegistry.RegisterForNavigation<CommandsJournalPage, CommandsJournalPageViewModel>();
            containerRegistry.RegisterForNavigation<QuickAddPage, QuickAddPageViewModel>();
            containerRegistry.RegisterForNavigation<ChargementJournalPage, ChargementJournalPageViewModel>();
            // The chargement edit and show pages reuse the piece view models, so a change to
            // PieceEditPageViewModel or PieceShowPageViewModel affects both kinds of document.
            containerRegistry.RegisterForNavigation<ChargementEditPage, PieceEditPageViewModel>();
            containerRegistry.RegisterForNavigation<ChargementShowPage, PieceShowPageViewModel>();

            containerRegistry.RegisterForNavigation<InventairesJournalPage, InventairesJournalPageViewModel>();
            containerRegistry.RegisterForNavigation<InventaireShowPage, InventaireShowPageViewModel>();
            // These inventory pages are registered under keys from Pages instead of their class
            // names, so navigation must use those constants.
            containerRegistry.RegisterForNavigation<InventaireEditPage, InventaireEditPageViewModel>(Pages.InventaireEdit);
            containerRegistry.RegisterForNavigation<InventaireDetailPage, InventaireDetailPageViewModel>(Pages.InventaireDetail);
            containerRegistry.RegisterForNavigation<InventaireDetailLineEditPage, InventaireDetailLineEditPageViewModel>(Pages.InventaireDetailLineEdit);

            containerRegistry.RegisterForNavigation<TransactionsJournalPage, TransactionsJournalPageViewModel>();
            containerRegistry.RegisterForNavigation<TransactionEditPage, TransactionEditPageViewModel>();
            containerRegistry.RegisterForNavigation<TransactionShowPage, TransactionShowPageViewModel>();
            containerRegistry.RegisterForNavigation<VisitesJournalPage, VisitesJournalPageViewModel>();
            containerRegistry.RegisterForNavigation<VisiteEditPage, VisiteEditPageViewModel>();
            containerRegistry.RegisterForNavigation<VisiteShowPage, VisiteShowPageViewModel>();

            // Popups and choosers
            containerRegistry.RegisterForNavigation<PopScanPage, PopScanPageViewModel>();
            containerRegistry.RegisterForNavigation<PopImageViewerPage, PopImageViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<PopTaxesPage, PopTaxesPageViewModel>();
            containerRegistry.RegisterForNavigation<PopPVsPage, PopPVsPageViewModel>();
            containerRegistry.RegisterForNavigation<PopDispoPage, PopDispoPageViewModel>();
            containerRegistry.RegisterForNavigation<PopPieceExtraInfosPage, PopPieceExtraInfosPageViewModel>();
            containerRegistry.RegisterForNavigation<PopPrintParamsPage, PopPrintParamsPageViewModel>();
            containerRegistry.RegisterForNavigation<PopInventaireImportParamsPage, PopInventaireImportParamsPageViewModel>();
            containerRegistry.RegisterForNavigation<PopQteOptionPage, PopQteOptionPageViewModel>();
            containerRegistry.RegisterForNavigation<PopTypeTransactionPage, PopTypeTransactionPageViewModel>();
            // As with the inventory pages, the popups from here to the selection and input pages
            // are reached only by their Pages keys.
            containerRegistry.RegisterForNavigation<PopTypePieceOptionsPage, PopTypePieceOptionsPageViewModel>(Pages.PopTypePieceOptions);
            containerRegistry.RegisterForNavigation<PopTypeTiersOptionsPage, PopTypeTiersOptionsPageViewModel>(Pages.PopTypeTiersOptions);
            containerRegistry.RegisterForNavigation<PopTypeChargementPage, PopTypeChargementPageViewModel>(Pages.PopTypeChargement);
            containerRegistry.RegisterForNavigation<PopQtePadPage, PopQtePadPageViewModel>(Pages.PopQtePad);
            // The key differs from the class name, so navigation must use Pages.VersementPage and
            // not "PopVersementPage".
            containerRegistry.RegisterForNavigation<PopVersementPage, PopVersementPageViewModel>(Pages.VersementPage);
            containerRegistry.RegisterForNavigation<PopFiltersPage, PopFiltersPageViewModel>(Pages.FiltersPage);
            containerRegistry.RegisterForNavigation<SelectPage, SelectPageViewModel>(Pages.SelectItemPage);
            // UserInputPage is registered under the Pages.AskAdminPwdPage key, so navigating by
            // that key opens this generic input page.
            containerRegistry.RegisterForNavigation<UserInputPage, UserInputPageViewModel>(Pages.AskAdminPwdPage);
            containerRegistry.RegisterForNavigation<DefaultCreationPage, DefaultCreationPageViewModel>();
            // SortPage is the popup whose option rows are built in code by LayoutBuilder2.
            containerRegistry.RegisterForNavigation<SortPage, SortPageViewModel>();
        }

        public static DryIoc.IContainer AppContainer { get; set; }
    }
}
