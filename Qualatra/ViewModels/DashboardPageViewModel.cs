/*
 * Drives the home dashboard: a grid of navigation tiles, admin login and logout, and commands that
 * synchronise data, import a configuration, fetch photos and start new documents for a customer.
 * Starting a document is a multi-step flow held in fields. A customer may be chosen by typed code,
 * barcode scan or finder page into tiersId, a button records its origin in typeCall and opens the
 * type popup, and the popup's answer comes back through CollectData. CollectData dispatches to the
 * edit or quick-add page, after which ResetTiers clears the choice. Remote work goes to Dropbox or
 * the FTP service according to the DataStorage setting, runs under a loading indicator and reports
 * its messages as a toast, while four aggregator events keep the seller name, storage kind, admin
 * state and licence state current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using CSharpVitamins;
using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Prism.Commands;
using Prism.Events;
using Xamarin.Forms;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    public partial class DashboardPageViewModel : NavigationViewModel, IDestructible
    {
        /// <summary>
        /// Fields
        /// </summary>
        #region Constructor

        readonly ITiersDataServiceEx tiersDataService;
        private readonly ITheTheme theTheme;
        private readonly INotifUserService _notifUserService;
        private readonly IUserManagerService _userManagerService;
        private readonly ILicenseManager _licenseManager;
        private readonly IPermissionService _permissionService;
        private readonly IPrefsService _prefsService;
        private readonly IPrintReports _printReports;
        /// <summary>
        /// The FTP service; it is the non-Dropbox branch of each storage choice in this class and
        /// the only route for clearing the remote data folder.
        /// </summary>
        private readonly IFtpService _remoteFileManagerService;
        private readonly ISyncherService _syncherService;
        private readonly ISynchService _synchService;
        private readonly IFileHelper _fileHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataImporter dataImporter;
        private readonly IConnectivityService _connectivityService;
        private readonly IDropBoxService _dropBoxService;

        /// <summary>
        /// Customer picked by code search, scan or finder; 0 means none, and only values above 0
        /// are forwarded to journal and edit pages.
        /// </summary>
        private int tiersId;
        /// <summary>
        /// Records which button opened the type popup, so CollectData knows whether the returned
        /// type leads to the full edit page or to quick add. ResetTiers does not clear it; the next
        /// button press overwrites it.
        /// </summary>
        private SrcPieceTypeCall typeCall;
        /// <summary>
        /// Type id returned by the type popup through CollectData; it is checked against
        /// AuxHelpers.PieceTypes before use and set back to 0 by ResetTiers.
        /// </summary>
        private int pieceType;

        private DelegateCommand addPieceCommand;
        private DelegateCommand quickaddPieceCommand;
        private DelegateCommand quickAddPieceFromCodeTiersCommand;
        private DelegateCommand barcodeTiersSearchCommand;
        private DelegateCommand synchronizeCommand;
        private DelegateCommand loginCommand;
        private DelegateCommand tapLoginCommand;
        private DelegateCommand logoutCommand;
        private DelegateCommand<string> webSiteCommand;
        private DelegateCommand goToSettingsCommand;
        private DelegateCommand goToSynthesesCommand;
        private DelegateCommand actionsCommand;
        private DelegateCommand testConnectionToServerCommand;
        private DelegateCommand importParamsCommand;
        private DelegateCommand receiveDataCommand;
        private DelegateCommand synchPhotosCommand;
        private DelegateCommand cleanRemoteDataFolderCommand;

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        /// <param name="dependencyAg">Instance of dependency provider</param>
        public DashboardPageViewModel(IDependencyAg dependencyAg, ITiersDataServiceEx tiersDataService, ITheTheme theTheme, IDataImporter dataImporter, IDropBoxService dropBoxService) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            this.tiersDataService = tiersDataService;
            this.theTheme = theTheme;
            this._notifUserService = dependencyAg.NotifUserService;
            this._userManagerService = dependencyAg.UserManager;
            this._licenseManager = dependencyAg.LicenseManager;
            this._permissionService = dependencyAg.PermissionService;
            this._prefsService = dependencyAg.PrefsService;
            this._printReports = dependencyAg.PrintReports;
            this._remoteFileManagerService = dependencyAg.FtpService;
            this._syncherService = dependencyAg.SyncherService;
            this._synchService = dependencyAg.SynchService;
            this._fileHelper = dependencyAg.FileHelper;
            this._eventAggregator = dependencyAg.EventAggregator;
            this.dataImporter = dataImporter;
            _connectivityService = dependencyAg.ConnectivityService;
            _dropBoxService = dropBoxService;
            // The four handlers subscribed below only react to later events; Initialize calls each
            // of them once directly so the bound properties start with real values.
            var eventAggregator = dependencyAg.EventAggregator;
            Title = Constants.HomePageTitle;
            eventAggregator.GetEvent<AdminConnectionChangedEvent>().Subscribe(OnAdminConnectionChanged);
            eventAggregator.GetEvent<ConfigChangedEvent>().Subscribe(OnConfigChanged);
            eventAggregator.GetEvent<LicenseValidationEvent>().Subscribe(OnLicenseValidated);
            _eventAggregator.GetEvent<StorageChangedEvent>().Subscribe(OnStorageChanged);
        }

        #endregion

        bool isLicValid;
        public bool IsLicValid
        {
            get => isLicValid;
            set => SetProperty(ref isLicValid, value);
        }

        string storage;
        public string Storage
        {
            get => storage;
            set => SetProperty(ref storage, value);
        }

        string placeholder;
        public string Placeholder
        {
            get => placeholder;
            set => SetProperty(ref placeholder, value);
        }

        /// <summary>
        /// Navigation handler
        /// </summary>
        /// <param name="path">Path</param>
        protected override async void OnNavigate(string path)
        {
            // Only the syntheses page is guarded here: a non-admin sees a dialog and navigation
            // stops, while every other path goes to the base handler.
            if (path == Pages.SynthesesMenuPage && !_userManagerService.IsAdminConnected)
            {
                await _notifUserService.DisplayDialogAsync(Constants.AccessDeniedTitle, Constants.AccessDenied);
                return;
            }
            base.OnNavigate(path);
        }

        string vendeurName;
        public string VendeurName
        {
            get => vendeurName;
            set => SetProperty(ref vendeurName, value);
        }

        ObservableCollection<HomePageItem> homePageItems;
        public ObservableCollection<HomePageItem> HomePageItems
        {
            get
            {
                // Created on first read, so the view and InitHomePageChoices always see the same
                // instance.
                return homePageItems ??= new ObservableCollection<HomePageItem>();
            }
        }

        /// <summary>
        /// Builds the tiles and reads the seller's name, the storage kind, the admin state and
        /// the licence state; the events keep them current afterwards.
        /// </summary>
        protected override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The tiles are rebuilt before the state handlers run, so they do not depend on the
            // seller, storage or licence values.
            InitHomePageChoices();
            OnConfigChanged();
            OnStorageChanged();
            OnAdminConnectionChanged();
            // The licence state is the only value that is awaited; the other three are read
            // directly from settings and the user manager.
            OnLicenseValidated(await _licenseManager.IsLicValid());
        }

        void InitHomePageChoices()
        {
            // Clearing first means a repeated Initialize replaces the twelve tiles instead of
            // appending a second set.
            HomePageItems.Clear();
            // Each tile's colour is looked up by key in the application resources and cast to
            // Color, so every key used here must exist there and hold a Color.
            HomePageItems.Add(new HomePageItem { Title = Constants.JrlChargementTitle, Command = NavigateCommand, CommandParameter = Pages.ChargementJournalPage, IconText = FontAwesome.Truck, IconColor = (Color)Application.Current.Resources[FNames.BlueColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitlePiece, Command = NavigateCommand, CommandParameter = Pages.PieceJournalPage, IconText = FontAwesome.Boxes, IconColor = (Color)Application.Current.Resources[FNames.BrownColor1] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleCommandes, Command = NavigateCommand, CommandParameter = Pages.CommandsJournalPage, IconText = FontAwesome.ReceiptAlt, IconColor = (Color)Application.Current.Resources[FNames.DarkOrange2Color] });
            // The only tile without a page parameter: it runs QuickaddPieceCommand, which opens
            // the type popup rather than navigating directly.
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleQuickAdd, Command = QuickaddPieceCommand, IconText = FontAwesome.PlusSquare, IconColor = (Color)Application.Current.Resources[FNames.DarkOrangeColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleStock, Command = NavigateCommand, CommandParameter = Pages.ProduitsListingPage, IconText = FontAwesome.Cubes, IconColor = (Color)Application.Current.Resources[FNames.GreenPale1Color] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleInfosProduit, Command = NavigateCommand, CommandParameter = Pages.ProduitInfosPage, IconText = FontAwesome.ScanTag, IconColor = (Color)Application.Current.Resources[FNames.DarkGreen2Color] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleInventaires, Command = NavigateCommand, CommandParameter = Pages.InventairesJournalPage, IconText = FontAwesome.Clipboard, IconColor = (Color)Application.Current.Resources[FNames.RedColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleTiers, Command = NavigateCommand, CommandParameter = Pages.TiersListingPage, IconText = FontAwesome.Address, IconColor = (Color)Application.Current.Resources[FNames.PurpleColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleTiersMap, Command = NavigateCommand, CommandParameter = Pages.TiersMapPage, IconText = FontAwesome.Map, IconColor = (Color)Application.Current.Resources[FNames.PurpleGrayColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleVisites, Command = NavigateCommand, CommandParameter = Pages.VisitesJournalPage, IconText = FontAwesome.MapMarked, IconColor = (Color)Application.Current.Resources[FNames.DarkOliveColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleTransact, Command = NavigateCommand, CommandParameter = Pages.TransactionsJournalPage, IconText = FontAwesome.ClipboardList, IconColor = (Color)Application.Current.Resources[FNames.DarkOceanColor] });
            HomePageItems.Add(new HomePageItem { Title = Constants.TitleStats, Command = NavigateCommand, CommandParameter = Pages.StatistiquesPage, IconText = FontAwesome.ChartLineUp, IconColor = (Color)Application.Current.Resources[FNames.DarkSlateBlueColor] });
        }

        /// <summary>
        /// This and the other command properties build their DelegateCommand on first access and
        /// return the cached instance afterwards.
        /// </summary>
        public DelegateCommand AddPieceCommand
        {
            get
            {
                return addPieceCommand ??= new DelegateCommand(AddPiece);
            }
        }

        public DelegateCommand QuickaddPieceCommand
        {
            get
            {
                return quickaddPieceCommand ??= new DelegateCommand(QuickAddPiece);
            }
        }

        /// <summary>
        /// Clears the customer selection after a navigation completes, so the next document starts
        /// with no customer and no type unless a new one is picked.
        /// </summary>
        private void ResetTiers()
        {
            KeywordTiers = string.Empty;
            tiersId = 0;
            pieceType = 0;
        }

        #region QuickAddPieceFromList

        /// <summary>
        /// Opens the quick-add page for the type chosen in the popup, adding the customer only when
        /// one is selected. A type that fails the access check stops here and leaves the fields as
        /// they were.
        /// </summary>
        private async Task QuickAddPieceFromList()
        {
            if(!QuickAddPieceFromListCanExecute(pieceType))
            {
                return;
            }
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(Constants.TypePieceParam, pieceType);
            if(tiersId > 0) parameters.Add(Constants.TiersIdParam, tiersId);
            await NavigationService.NavigateAsync(Pages.QuickAddPage, parameters, false, UseAnimation);
            ResetTiers();
        }
        #endregion

        public DelegateCommand QuickAddPieceFromCodeTiersCommand
        {
            get
            {
                return quickAddPieceFromCodeTiersCommand ??= new DelegateCommand(ShowTiersSearchPopup);
            }
        }

        /// <summary>
        /// Only checks the camera permission status without asking for it; if it is not already
        /// granted, nothing happens. A barcode returned from the scan page arrives in CollectData
        /// under BarcodeParam.
        /// </summary>
        public DelegateCommand BarcodeTiersSearchCommand
        {
            get
            {
                return barcodeTiersSearchCommand ??= new DelegateCommand(async () =>
                {
                    if(await _permissionService.CheckStatus(PermissionEnum.Camera) == PermissionStatus.Granted)
                    {
                        await NavigationService.NavigateAsync(Pages.PopScanPage, null, false, UseAnimation);
                    }
                });
            }
        }

        public DelegateCommand SynchronizeCommand
        {
            get
            {
                // Can execute only while IsBusy is false; SynchronizeData sets IsBusy around the
                // whole sync.
                return synchronizeCommand ??= new DelegateCommand(SynchronizeData, SynchronizeDataCanExecute);
            }
        }

        private string keywordTiers;
        public string KeywordTiers
        {
            get => keywordTiers;
            set => SetProperty(ref keywordTiers, value);
        }

        /// <summary>
        /// Opens the full edit page for the chosen type. Loading and unloading types go to the
        /// loading edit page and the others go to the document edit page, each with the customer
        /// when one is set.
        /// </summary>
        private async void GoToJournalCharg()
        {
            if(!QuickAddPieceFromListCanExecute(pieceType))
            {
                return;
            }
            NavigationParameters parameters = new NavigationParameters();
            if(tiersId > 0) parameters.Add(Constants.TiersIdParam, tiersId);
            if(pieceType == (int)Constants.EnumPieceType.Chargement || pieceType == (int)Constants.EnumPieceType.Dechargement)
            {
                // The id is lowered by 10 and sent under TypeChrgParam instead of TypePieceParam;
                // ResetTiers afterwards sets pieceType back to 0.
                pieceType -= 10;
                parameters.Add(Constants.TypeChrgParam, pieceType);
                await NavigationService.NavigateAsync(Pages.ChargementEditPage, parameters, false, UseAnimation);
            }
            else
            {
                parameters.Add(Constants.TypePieceParam, pieceType);
                await NavigationService.NavigateAsync(Pages.PieceEditPage, parameters, false, UseAnimation);
            }
            ResetTiers();
        }

        #region QuickAddPieceFromListCanExecute
        /// <summary>
        /// Decides whether the current user may create a document of type id. An id absent from
        /// AuxHelpers.PieceTypes is refused without a message, an admin is always allowed, and
        /// anyone else needs the permission matching each flag set on the type.
        /// </summary>
        private bool QuickAddPieceFromListCanExecute(int id)
        {
            var type = AuxHelpers.PieceTypes.FirstOrDefault(p => p.Id == id);
            if(type == null) return false;
            if(_userManagerService.IsAdminConnected) return true;
            // The second argument passed to CanAccess is false in all three checks; denial is
            // reported once below by a single toast.
            bool canAccessPfisc = _userManagerService.CanAccess(Constants.PermCanCreateFiscPieces, false);
            bool canAccessVrs = _userManagerService.CanAccess(Constants.PermCanCreateSpecialPieces, false);
            bool canAccessStock = _userManagerService.CanAccess(Constants.PermCanCreateStockPieces, false);
            // A type may carry several flags; missing any one of the matching permissions refuses
            // it, e.g. a type that is both fiscal and stock needs both permissions.
            if((type.IsPieceFisc && !canAccessPfisc) || (type.IsSpecial && !canAccessVrs) || (type.IsStock && !canAccessStock))
            {
                _notifUserService.DisplayToast(Constants.AccessDeniedTitle, Constants.AccessDenied, NotifType.NtProblem, ToastPos.Bottom);
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Opens the customer finder, prefilled with the keyword only when it passes HasValue(1);
        /// the finder's choice comes back through CollectData under SelectedEntityIdParam.
        /// </summary>
        private async void SearchTiers()
        {
            var parameters = new NavigationParameters();
            if (KeywordTiers.HasValue(1)) parameters.Add(Constants.FinderKeywordParam, KeywordTiers);
            await NavigationService.NavigateAsync(Pages.TiersFinderPage, parameters, false, UseAnimation);
        }

        /// <summary>
        /// Looks the entered or scanned code up: one customer goes on to the action choice, several
        /// open the finder, none is reported. Without a code the finder opens unfiltered.
        /// </summary>
        private void ShowTiersSearchPopup()
        {
            if (!KeywordTiers.HasValue(1))
            {
                SearchTiers();
                return;
            }
            // FindOneByCodes reports success only for a single match and fills tiers; a failure
            // whose messages contain IdSearchMultipleItemsFound is treated as several matches.
            var result = tiersDataService.FindOneByCodes(new TiersSearchParams { SearchKeywords = KeywordTiers }, out var tiers, out _);
            if (result.Success)
            {
                // Stored before moving on, so the actions that follow can pass this customer to
                // their pages.
                tiersId = tiers.Id;
                AddPieceForTiers();
            }
            else if (result.MessagesContains(Constants.IdSearchMultipleItemsFound))
                SearchTiers();
            else
                _notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.TiersNotFound);
        }

        #region AddPuceForTiers
        /// <summary>
        /// Forwards to ActionSettings; tiersId must already hold the chosen customer.
        /// </summary>
        private void AddPieceForTiers()
        {
            ActionSettings();
        }
        #endregion

        /// <summary>
        /// Both entry points differ only in the origin they record in typeCall before opening the
        /// type popup.
        /// </summary>
        private void AddPiece() => AddPiecePreProcessCommand(SrcPieceTypeCall.Piece);

        private void QuickAddPiece() => AddPiecePreProcessCommand(SrcPieceTypeCall.QuickAdd);

        /// <summary>
        /// Opens the action chooser when the settings ask for it; otherwise runs the default
        /// action.
        /// </summary>
        private async void ActionSettings()
        {
            // With DisplayActionsPage set, the chooser page returns its pick through CollectData
            // under DefaultActionIdParam; otherwise the stored DefaultAction integer is cast to
            // the enum and run now.
            if (AppSettings.DisplayActionsPage)
                await NavigationService.NavigateAsync(Pages.DefaultCreationPage, null, false, UseAnimation);
            else
                OnDefaultActionSelected((Constants.DefaultAction)AppSettings.DefaultAction);
        }

        /// <summary>
        /// Downloads the chosen configuration file from the storage in use and applies it.
        /// </summary>
        private async void SetStorageFolder(string configFile)
        {
            OperationResults result;
            using (_notifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                // Any DataStorage value other than DataStorageDbx goes to the FTP service.
                result = AppSettings.DataStorage == Constants.DataStorageDbx
                    ? await _dropBoxService.ImportParamsFile(configFile)
                    : await _remoteFileManagerService.ImportParamsFile(configFile);
                // The local import runs only after a successful download and reads the copy from
                // the external private app folder, using just the file name part of configFile.
                if (result.Success)
                    result = await dataImporter.LocallyImportConfig(Path.Combine(_fileHelper.GetExternalPrivateAppDir(), Path.GetFileName(configFile)));
            }
            // Publishing ConfigChangedEvent also reaches this class's own OnConfigChanged, which
            // refreshes VendeurName from the new settings.
            if (result.Success) _eventAggregator.GetEvent<ConfigChangedEvent>().Publish();
            // Shown after the loading indicator is disposed, with success or problem styling taken
            // from the last result, which is the download's when it failed and the import's
            // otherwise.
            _notifUserService.DisplayToast(Constants.ImportConfigsTitle, result.GetAllMessagesFormatted(), result.Success ? NotifType.NtSuccess : NotifType.NtProblem);
        }

        /// <summary>
        /// Tests the link to the storage in use (FTP server or Dropbox).
        /// </summary>
        private async void TestConnectionToServer()
        {
            OperationResults result;
            using (_notifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                // Same storage choice as the import: Dropbox for DataStorageDbx, the FTP service
                // for anything else.
                result = AppSettings.DataStorage == Constants.DataStorageDbx
                    ? await _dropBoxService.TestConnectionAsync()
                    : await _remoteFileManagerService.TestConnection();
            }
            _notifUserService.DisplayToast(Constants.TitleConnection, result.GetAllMessagesFormatted(), result.Success ? NotifType.NtSuccess : NotifType.NtProblem);
        }

        /// <summary>
        /// Fetches the photo packages from the storage in use, unpacks them into the photo folder,
        /// rebuilds the products' photo paths and marks the folder as not for the media scan.
        /// </summary>
        private async void OnSynchPhotos()
        {
            OperationResults result;
            using (_notifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                result = AppSettings.DataStorage == Constants.DataStorageDbx
                    ? await _dropBoxService.GetZipPhotos()
                    : await _remoteFileManagerService.GetZipPhotos();
                if (result.Success)
                {
                    // After a successful download, every file in the local photo download folder
                    // that matches FilePattern plus the zip extension is treated as a package to
                    // extract.
                    var releases = Directory.GetFiles(_fileHelper.GetFromAppDir(Constants.PhotoLocalPath), Constants.FilePattern + Constants.ZipFileExt);
                    // Extraction and the later path rebuild run on Task.Run so the file and
                    // database work stay off the UI thread while the loading indicator shows.
                    result = await Task.Run(() => PerformChunkedExtract(releases));
                }
                if (result.Success)
                {
                    // Runs only when every package extracted, so product paths are rebuilt after
                    // the files are in the photo folder.
                    await Task.Run(CleanImgFilenames);
                    CreateNomedia();
                    result.AddMessage(Constants.SynchPhotoCompleted);
                }
            }
            _notifUserService.DisplayToast(Constants.TitleSynchronization, result.GetAllMessagesFormatted(), result.Success ? NotifType.NtSuccess : NotifType.NtProblem);
        }

        #region AddPiecePreProcessCommand
        /// <summary>
        /// Stores the origin so CollectData can route the type that the popup returns; tiersId is
        /// sent even when it is 0.
        /// </summary>
        private async void AddPiecePreProcessCommand(SrcPieceTypeCall src)
        {
            typeCall = src;
            var parameters = new NavigationParameters();
            parameters.Add(Constants.TiersIdParam, tiersId);
            await NavigationService.NavigateAsync(Pages.PopTypePieceOptions, parameters, false, UseAnimation);
        }
        #endregion

        protected override async void CollectData(INavigationParameters parameters)
        {
            // An empty parameter set, such as a plain return to this page, changes nothing.
            if(!parameters.Any()) return;
            // The keys are tested in this order and only the first one present is handled, so a
            // set carrying several of them acts on the earliest alone.
            if(parameters.ContainsKey(Constants.PieceTypeId))
            {
                pieceType = (int)parameters[Constants.PieceTypeId];
                // typeCall still holds the button that opened the popup; any other value ignores
                // the returned type.
                switch (typeCall)
                {
                    case SrcPieceTypeCall.Piece:
                        GoToJournalCharg();
                        break;
                    case SrcPieceTypeCall.QuickAdd:
                        await QuickAddPieceFromList();
                        break;
                    default: break;
                }
            }
            else if(parameters.ContainsKey(Constants.BarcodeParam))
            {
                // A scanned code replaces the typed keyword and runs the same lookup as the code
                // search command.
                KeywordTiers = (string)parameters[Constants.BarcodeParam];
                GoToAddPieceForTiers();
            }
            else if(parameters.ContainsKey(Constants.UserInput))
            {
                // Text entered on the admin password prompt opened by LoginAdmin.
                PwdAdmin(parameters.GetValue<string>(Constants.UserInput));
            }
            else if(parameters.ContainsKey(Constants.SelectedEntityIdParam))
            {
                // A customer picked on the finder page skips the code lookup and goes straight to
                // the action choice.
                tiersId = (int)parameters[Constants.SelectedEntityIdParam];
                AddPieceForTiers();
            }
            else if(parameters.ContainsKey(Constants.DefaultActionIdParam))
            {
                DefaultActionSelected((Constants.DefaultAction)parameters[Constants.DefaultActionIdParam]);
            }
            else if(parameters.ContainsKey(Constants.DataParam))
            {
                // The configuration name picked on the list opened by ImportParamsCommand.
                SetStorageFolder((string)parameters[Constants.DataParam]);
            }
        }

        private void DefaultActionSelected(Constants.DefaultAction id)
        {
            OnDefaultActionSelected(id);
        }

        /// <summary>
        /// Ignores an empty barcode instead of opening an unfiltered finder as ShowTiersSearchPopup
        /// would.
        /// </summary>
        private void GoToAddPieceForTiers()
        {
            if(!KeywordTiers.HasValue(1)) return;
            ShowTiersSearchPopup();
        }

        private bool SynchronizeDataCanExecute() => !IsBusy;

        /// <summary>
        /// The finally block puts IsBusy back to false even when Synch throws, so the command is
        /// not left disabled.
        /// </summary>
        private async void SynchronizeData()
        {
            try
            {
                IsBusy = true;
                await _syncherService.Synch(SrcSynch.All, null);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand LoginCommand
        {
            get
            {
                return loginCommand ??= new DelegateCommand(LoginAdmin);
            }
        }

        /// <summary>
        /// Opens the password prompt unless an admin is already connected; the answer returns
        /// through CollectData under UserInput and is checked by PwdAdmin.
        /// </summary>
        async private void LoginAdmin()
        {
            if(_userManagerService.IsAdminConnected)
            {
                _notifUserService.DisplayToast(Constants.TitleAdmin, Constants.AdminAlreadyConnected, NotifType.NtNormal, ToastPos.Bottom);
                return;
            }
            // These flags ask the prompt page for a masked text entry titled with the password
            // label.
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(Constants.TitleParam, Constants.Pwd);
            parameters.Add(Constants.IsEntryPwdParam, true);
            parameters.Add(Constants.IsTypeTextParam, true);
            await NavigationService.NavigateAsync(Pages.AskAdminPwdPage, parameters, false, UseAnimation);
        }

        public DelegateCommand TapLoginCommand
        {
            get
            {
                return tapLoginCommand ??= new DelegateCommand(OnTapLogin);
            }
        }

        /// <summary>
        /// Toggles the admin session: logout with confirmation when connected, the password prompt
        /// otherwise.
        /// </summary>
        private void OnTapLogin()
        {
            if(_userManagerService.IsAdminConnected)
            {
                LogoutAdmin();
            }
            else
            {
                LoginAdmin();
            }
        }

        #region PwdAdmin
        /// <summary>
        /// A successful login shows its messages and ends. A failed one shows its messages and
        /// reopens the prompt, so the user is asked again until a login succeeds or the prompt is
        /// left without an answer.
        /// </summary>
        private void PwdAdmin(string userInput)
        {
            OperationResults result = _userManagerService.Login(userInput);
            if(result.Success)
            {
                _notifUserService.DisplayToast(Constants.TitleAdmin, result.GetAllMessagesFormatted(), NotifType.NtSuccess, ToastPos.Bottom);
                return;
            }
            else
            {
                _notifUserService.DisplayToast(Constants.TitleAdmin, result.GetAllMessagesFormatted(), NotifType.NtProblem, ToastPos.Bottom);
            }
            LoginAdmin();
        }
        #endregion

        public DelegateCommand LogoutCommand
        {
            get
            {
                return logoutCommand ??= new DelegateCommand(LogoutAdmin);
            }
        }

        /// <summary>
        /// Needs an admin session and a confirmed dialog; cancelling the dialog leaves the session
        /// as it is.
        /// </summary>
        async private void LogoutAdmin()
        {
            if(!_userManagerService.IsAdminConnected)
            {
                _notifUserService.DisplayToast(Constants.TitleAdmin, Constants.AdminAlreadyDeconnected, NotifType.NtNormal, ToastPos.Bottom, 1000);
                return;
            }
            bool resultDialog = await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleAdmin, Constants.WantToDisconnect);
            if(!resultDialog)
            {
                return;
            }
            var result = _userManagerService.Logout();
            // The toast shows the logout messages for 1000 with normal styling, whatever the
            // result's success.
            _notifUserService.DisplayToast(Constants.TitleAdmin, result.GetAllMessagesFormatted(), NotifType.NtNormal, ToastPos.Bottom, 1000);
        }

        #region GoToSettingsCommand

        /// <summary>The settings, for the company site (SiteWeb) that the page offers once it is set.</summary>
        public Qualatra.Core.IAppSettings Settings => AppSettings;

        public DelegateCommand<string> GoToWebSiteCommand
        {
            get
            {
                return webSiteCommand ??= new DelegateCommand<string>(GoToWebSite);
            }
        }

        /// <summary>
        /// The string must be an absolute URI, otherwise the Uri constructor throws before anything
        /// opens; the launch task is not awaited.
        /// </summary>
        private void GoToWebSite(string url)
        {
            _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri(url));
        }

        /// <summary>
        /// Mirror of the user manager's admin state, refreshed only by OnAdminConnectionChanged.
        /// </summary>
        bool isAdminConnected;
        public bool IsAdminConnected
        {
            get { return isAdminConnected; }
            set { SetProperty(ref isAdminConnected, value); }
        }

        public DelegateCommand GoToSettingsCommand
        {
            get
            {
                return goToSettingsCommand ??= new DelegateCommand(GoToSettings);
            }
        }

        /// <summary>
        /// Opens the advanced settings page without animation and without parameters or an admin
        /// check.
        /// </summary>
        async private void GoToSettings()
        {
            string route = Pages.AdvSettingsPage;
            await NavigationService.NavigateAsync(route, null, false, false);
        }
        #endregion

        #region GoToSynthesesCommand
        public DelegateCommand GoToSynthesesCommand
        {
            get
            {
                return goToSynthesesCommand ??= new DelegateCommand(GoToSyntheses);
            }
        }

        /// <summary>
        /// Same admin check as OnNavigate, reached through a dedicated command instead of a page
        /// name.
        /// </summary>
        async private void GoToSyntheses()
        {
            if(!_userManagerService.IsAdminConnected)
            {
                await _notifUserService.DisplayDialogAsync(Constants.AccessDeniedTitle, Constants.AccessDenied);
            }
            else
            {
                await NavigationService.NavigateAsync(Pages.SynthesesMenuPage, null, false, false);
            }
        }
        #endregion

        /// <summary>
        /// Runs the same choice as a customer lookup, so the action uses whatever customer is
        /// currently stored, or none.
        /// </summary>
        public DelegateCommand ActionsCommand
        {
            get
            {
                return actionsCommand ??= new DelegateCommand(ActionSettings);
            }
        }

        #region OnDefaultActionSelected
        /// <summary>
        /// Maps each default action to its flow; values outside the four named ones do nothing.
        /// Piece and QuickAdd go through the type popup, while Transact and Visite navigate at
        /// once.
        /// </summary>
        private void OnDefaultActionSelected(Constants.DefaultAction id)
        {
            switch (id)
            {
                case Constants.DefaultAction.Piece:
                    AddPiece();
                    break;
                case Constants.DefaultAction.Transact:
                    GoToTransactions();
                    break;
                case Constants.DefaultAction.Visite:
                    GoToVisites();
                    break;
                case Constants.DefaultAction.QuickAdd:
                    QuickAddPiece();
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Opens the transactions journal for the stored customer. A customer marked IsSpecial is
        /// refused with a toast and the selection is kept.
        /// </summary>
        private async void GoToTransactions()
        {
            var tiers = tiersDataService.GetById<Tiers>(tiersId);
            if(tiers != null && tiers.IsSpecial)
            {
                _notifUserService.DisplayToast(Constants.TitleTransact, Constants.OpNotAllowed, NotifType.NtNormal, ToastPos.Bottom, 1000);
                return;
            }
            // ActionParam is always sent, with an empty value, and the customer only when tiersId
            // is above 0.
            var parameters = new NavigationParameters { { Constants.ActionParam, "" } };
            if(tiersId > 0)
            {
                parameters.Add(Constants.TiersIdParam, tiersId);
            }
            await NavigationService.NavigateAsync(Pages.TransactionsJournalPage, parameters, false, false);
            ResetTiers();
        }

        /// <summary>
        /// Same pattern as GoToTransactions without the IsSpecial check.
        /// </summary>
        private async void GoToVisites()
        {
            var parameters = new NavigationParameters { { Constants.ActionParam, "" } };
            if(tiersId > 0)
            {
                parameters.Add(Constants.TiersIdParam, tiersId);
            }
            await NavigationService.NavigateAsync(Pages.VisitesJournalPage, parameters, false, false);
            ResetTiers();
        }

        public void Destroy()
        {
        }

        public DelegateCommand TestConnectionToServerCommand
        {
            get
            {
                return testConnectionToServerCommand ??= new DelegateCommand(TestConnectionToServer, TestConnectionToServerCanExecute);
            }
        }

        /// <summary>
        /// Always allows the test; the check happens when the connection is tried.
        /// </summary>
        private bool TestConnectionToServerCanExecute()
        {
            return true;
        }

        public DelegateCommand ImportParamsCommand
        {
            get
            {
                return importParamsCommand ??= new DelegateCommand(OnImportParams);
            }
        }

        /// <summary>
        /// Opens the configuration list, whose choice comes back as DataParam and is applied by
        /// SetStorageFolder.
        /// </summary>
        private async void OnImportParams()
        {
            await NavigationService.NavigateAsync(Pages.ConfigsLstPage, null, false, UseAnimation);
        }
        public DelegateCommand ReceiveDataCommand
        {
            get
            {
                return receiveDataCommand ??= new DelegateCommand(ReceiveData);
            }
        }

        /// <summary>
        /// Nothing is received unless the licence validates; a failure only shows a toast.
        /// </summary>
        private async void ReceiveData()
        {
            var op = await _licenseManager.Validate();
            if(!op.Success)
            {
                _notifUserService.DisplayToast(Constants.LicenseTitle, Constants.InvalidLicense, NotifType.NtProblem, ToastPos.Bottom);
                return;
            }
            // Asks the sync service for an update of all data kinds.
            await _synchService.ReceiveData(new ImportInfos { SynchType = SynchType.Update, DataToGet = DataToGet.All });
        }


        public DelegateCommand SynchPhotosCommand
        {
            get
            {
                return synchPhotosCommand ??= new DelegateCommand(OnSynchPhotos);
            }
        }

        #region CleanImgFilenames
        /// <summary>
        /// Rebuilds FullPathPhoto for each product that has a photo name, joining the photo folder
        /// and that name, and saves the changes in batches.
        /// </summary>
        private void CleanImgFilenames()
        {
            var opResult = new OperationResults();
            int i = 0;
            List<Produit> products = new List<Produit>();
            try
            {
                // Products are loaded without their related data (includeAll false), as only the
                // photo path is written.
                tiersDataService.Get<Produit>(p => p.Photo != null, includeAll: false).ForEach(p =>
                {
                    i++;
                    p.FullPathPhoto = Path.Combine(_fileHelper.GetPhotoDir(), p.Photo);
                    products.Add(p);
                    // Every 10000th product flushes the batch; e.g. 25000 products are saved as
                    // 10000, 10000, then 5000 after the loop.
                    if(i % 10000 == 0)
                    {
                        CleanImgFilenameChunk(products);
                        return;
                    }
                });
                // Saves whatever remains below a full batch; no write happens when no product has
                // a photo.
                if(products.Any())
                    CleanImgFilenameChunk(products);
            }
            catch(Exception ex)
            {
                opResult.Success = false;
                opResult.AddMessage(ex.Message);
            }
        }
        #endregion

        #region CleanImgFilenameChunk
        /// <summary>
        /// Saves the batch in one bulk update and empties the list so the same list collects the
        /// next batch.
        /// </summary>
        void CleanImgFilenameChunk(IList<Produit> products)
        {
            tiersDataService.UpdateBulk(products);
            products.Clear();
        }
        #endregion

        #region CreateNomedia
        /// <summary>
        /// Writes the marker file named by ImgFileStorageMarkerFileName into the photo folder.
        /// </summary>
        void CreateNomedia()
        {
            try
            {
                // The marker file goes inside the photo directory. Any failure, such as a missing
                // folder, is swallowed.
                File.Create(Path.Combine(_fileHelper.GetPhotoDir(), GeneralConstants.ImgFileStorageMarkerFileName));
            }
            catch(Exception)
            {

            }
        }
        #endregion

        #region PerformChunkedExtract
        /// <summary>
        /// Unpacks each package into a fresh temporary folder inside the photo folder, moves the
        /// extracted top-level files into the photo folder, then deletes the temporary folder with
        /// anything left in it.
        /// </summary>
        private OperationResults PerformChunkedExtract(IList<string> releases)
        {
            var opResult = new OperationResults();
            try
            {
                string destFolderPath = _fileHelper.GetPhotoDir();
                // A new short GUID with its '=' removed names the temporary folder, so it cannot
                // collide with photo names.
                string tempExtractPath = Path.Combine(destFolderPath, ShortGuid.NewGuid().ToString().Replace(@"=", ""));
                Directory.CreateDirectory(tempExtractPath);
                foreach (var release in releases)
                {
                    // ZipFile.ExtractToDirectory creates the folder when it is missing, which
                    // recreates it after the delete at the end of the previous package.
                    ZipFile.ExtractToDirectory(release, tempExtractPath);
                    // Only files directly in the folder are listed; entries inside subfolders of a
                    // package are removed with the folder instead of being moved.
                    var tempExtractPathFiles = Directory.GetFiles(tempExtractPath).ToList();
                    _fileHelper.MoveFiles(tempExtractPathFiles, destFolderPath);
                    // Emptying the folder for each package keeps the next extraction from meeting
                    // files of the previous one, which this overload does not overwrite.
                    Directory.Delete(tempExtractPath, true);
                }
                return opResult;
            }
            catch(Exception ex)
            {
                // The first failure stops the loop; packages already handled stay moved, and the
                // message goes into the returned result.
                opResult.Success = false;
                opResult.AddMessage(ex.Message);
                return opResult;
            }
        }
        #endregion

        #region CleanRemoteDataFolderCommand
        public DelegateCommand CleanRemoteDataFolderCommand
        {
            get
            {
                return cleanRemoteDataFolderCommand ??= new DelegateCommand(async () => 
                {
                    // Offline devices get a toast and no confirmation dialog.
                    if(!_connectivityService.IsConnected)
                    {
                        _notifUserService.DisplayToast(Constants.TitleConnection, Constants.TitleDisconnectedState, NotifType.NtProblem, ToastPos.Bottom);
                        return;
                    }
                    bool resultDialog = await _notifUserService.DisplayConfirmDialogAsync(Constants.ClearDataTitle, Constants.ClearFolderMessage);
                    if(resultDialog)
                    {
                        OperationResults resultOp;
                        using(_notifUserService.DisplayLoading(Constants.LoadingMessage))
                        {
                            // The clean goes through the FTP service whatever DataStorage is set
                            // to.
                            resultOp = await _remoteFileManagerService.CleanRemoteDataFolder();
                        }
                        _notifUserService.DisplayToast(Constants.TitleFTP, resultOp.GetAllMessagesFormatted(), resultOp.Success ? NotifType.NtSuccess : NotifType.NtProblem, ToastPos.Bottom);
                    }
                });
            }
        }
        #endregion

        #region AdminSettingsChanged
        /// <summary>
        /// Keeps IsAdminConnected in step with the user manager; runs on
        /// AdminConnectionChangedEvent and once from Initialize.
        /// </summary>
        private void OnAdminConnectionChanged()
        {
            IsAdminConnected = _userManagerService.IsAdminConnected;
        }
        #endregion


        #region ConfigChanged
        /// <summary>
        /// Runs on ConfigChangedEvent, including the one SetStorageFolder publishes, and once from
        /// Initialize.
        /// </summary>
        private void OnConfigChanged()
        {
            VendeurName = AppSettings.VendeurName;
        }
        #endregion

        #region LicenseValidated
        /// <summary>
        /// Takes its value from LicenseValidationEvent, or from the licence check awaited in
        /// Initialize.
        /// </summary>
        private void OnLicenseValidated(bool validity)
        {
            IsLicValid = validity;
        }
        #endregion

        #region StorageChanged
        /// <summary>
        /// Runs on StorageChangedEvent and once from Initialize, exposing the DataStorage setting
        /// as Storage.
        /// </summary>
        private void OnStorageChanged()
        {
            Storage = AppSettings.DataStorage;
        }
        #endregion
    }
}
