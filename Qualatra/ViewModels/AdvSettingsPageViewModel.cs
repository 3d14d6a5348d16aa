/*
 * Drives the advanced settings page. Nearly every public property reads and writes one field of
 * the inherited AppSettings object and raises a change notification. The commands run maintenance
 * actions: Dropbox sign-in and unlinking, password change, database backup, restore, clean,
 * compaction and rebuild, FTP and printer tests, logo handling and custom report import. Picker
 * choices are kept as a pair of a selected object and a selected index. The loaders fill each list
 * and set both values from a stored id, and the selected-object setters write the chosen id back.
 * Values returned by the backup and restore pages arrive through CollectData, and Destroy saves
 * all settings through the injected settings service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Files;
using FluentValidation;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Qualatra.Core;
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
using Xamarin.Essentials;
using Xamarin.Forms;
using Constants=Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Most public properties below are thin wrappers with no backing field and no equality check.
    /// The getter returns an AppSettings member, and the setter assigns it and then calls
    /// RaisePropertyChanged, so writing the same value again still raises a notification. Picker
    /// positions, storage flags, panel visibility, the web view source and the logo error text use
    /// private fields and SetProperty, which raises only on an actual change.
    /// </summary>
    public class AdvSettingsPageViewModel : AdvPageBaseViewModel
    {
        /// <summary>
        /// Storage value that selects Dropbox. Any other value is treated as FTP.
        /// </summary>
        private const string DbxStorage = Constants.DataStorageDbx;
        /// <summary>
        /// Position of the default mode inside Modes. The value -1 means nothing is selected, which
        /// is how ExtraInit leaves it until OtherInit finds the stored DefaultModeId.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Position of the transaction default mode inside TransactModes. It follows the same -1
        /// rule as _selectedIndex and is filled from TransactDefaultModeId.
        /// </summary>
        private int _transactSelectedIndex;
        /// <summary>
        /// Supplies every template list through GetModels with a filter predicate, and also runs
        /// logo import, custom report import and the re-initialisation used after importing.
        /// </summary>
        private readonly IPrintReports _printReports;
        /// <summary>
        /// Queried only by InitPrinterConfigurations, which copies its paired devices into Devices.
        /// </summary>
        private readonly IBlue2Th _bluetooth;
        /// <summary>
        /// Used only by PrintTestText, which calls SendFileToPrinter with no arguments.
        /// </summary>
        private readonly IPrintingService _printingService;
        /// <summary>
        /// The injected settings service. The Dropbox app key check, the hashed login password, the
        /// tokens written by ProcessCodeFlowAsync and the final SaveAllSettings go through this
        /// field. The bindable properties go through the inherited AppSettings property instead.
        /// </summary>
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Gives all user feedback: toasts, blocking dialogs, yes or no confirmations, and loading
        /// indicators shown with ShowLoading and HideLoading or with a disposable DisplayLoading
        /// handle.
        /// </summary>
        private readonly INotifUserService _notifUserService;
        /// <summary>
        /// Used only by ChangePw. Its result object decides whether the local password hash is
        /// replaced.
        /// </summary>
        private readonly IUserManagerService _userManagerService;
        /// <summary>
        /// Runs Backup, Restore, CleanDatabase, ShrinkDb and ReCreateDatabase synchronously. Each
        /// returns a result with a Success flag and formatted messages, and those messages pick the
        /// toast or dialog that follows.
        /// </summary>
        private readonly IDatabaseManager _databaseManager;
        /// <summary>
        /// Used only to test the FTP link. The connection settings are not passed to it here.
        /// </summary>
        private readonly IFtpService _ftpService;
        private readonly ILicenseManager _licenseManager;
        /// <summary>
        /// Handed to AuxHelpers.InitAux after a successful restore, so the shared mode and piece
        /// type lists are reloaded from the restored database.
        /// </summary>
        private readonly IPieceDataService _dataService;
        /// <summary>
        /// Asked to apply the theme only from SetThemeOfApp, which runs after DefaultTheme has
        /// changed.
        /// </summary>
        private readonly ITheTheme _theTheme;
        /// <summary>
        /// Performs the Dropbox login that builds the authorize address and runs the connection
        /// test.
        /// </summary>
        private readonly IDropBoxService _dropBoxService;
        /// <summary>
        /// Called once, after the user confirms removal of the Dropbox account and its settings
        /// have been blanked.
        /// </summary>
        private readonly ICleanMgr _cleanMgr;
        /// <summary>
        /// Read only for the OAuth2 state that ProcessCodeFlowAsync passes to the PKCE flow.
        /// </summary>
        private readonly IPrefsService _prefsService;
        private readonly ISyncherService _syncherService;
        private readonly ISynchService _synchService;
        private readonly IConnectivityService _connectivityService;
        private readonly IPermissionServiceEx _permissionServiceEx;
        /// <summary>
        /// Locates, copies, checks and deletes the local logo image. LogoFullPath uses a
        /// null-conditional call on it, while the logo commands call it directly.
        /// </summary>
        private readonly IFileHelper _fileHelper;
        /// <summary>
        /// Publishes StorageChangedEvent each time LoadDataStorageList runs, including the run
        /// during construction.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        
        /// <summary>
        /// A single PKCE flow is kept for the life of the view model, so the verifier made at login
        /// is still there when the code flow returns.
        /// </summary>
        private readonly PKCEOAuthFlow _pkce=new PKCEOAuthFlow();
        /// <summary>
        /// The three password fields hold plain text only while the page is open. ChangePw stores a
        /// hash of NewPwd, never these strings.
        /// </summary>
        private string _oldPwd;
        private string _newPwd;
        private string _confirmPwd;
        /// <summary>
        /// Set from the UserInput navigation value in CollectData and read once by Backup. It is
        /// not cleared afterwards, so it keeps the last entered name.
        /// </summary>
        private string _bakFullPath;
        /// <summary>
        /// Null until _PrepareLogin succeeds. Assigning it is what makes the bound web view open
        /// the Dropbox authorize page.
        /// </summary>
        private WebViewSource _wvSource;
        /// <summary>
        /// Each DelegateCommand field is filled the first time its property is read, through the ??
        /// operator. One instance therefore serves for the view model's lifetime, and none has a
        /// CanExecute predicate, so the buttons are always enabled.
        /// </summary>
        private DelegateCommand _clearRefreshToken;
        private DelegateCommand _changePwCommand;
        private DelegateCommand _dbxTestConnectionCommand;
        private DelegateCommand _backupDatabaseCommand;
        private DelegateCommand _restoreDatabaseCommand;
        private DelegateCommand _cleanDbCommand;
        private DelegateCommand _shrinkDbCommand;
        private DelegateCommand _recreateDbCommand;
        /// <summary>
        /// Backing values for DbxDataStorage and FtpDataStorage. They are never stored in settings
        /// and are recomputed from DataStorage by LoadDataStorageList.
        /// </summary>
        private bool _dbxDataStorage;
        private bool _ftpDataStorage;
        private DelegateCommand _testFtpCommand;
        /// <summary>
        /// The lookup collections are created on first access and are never replaced. Their
        /// bindings keep the same instance while Clear, AddRange and AddAll change the contents.
        /// </summary>
        private ObservableRangeCollection<LookupItem> _lstActions;
        private ObservableRangeCollection<LookupItem> _lstThemes;
        private ObservableRangeCollection<Mode> _modes;
        private ObservableRangeCollection<Mode> _transactModes;
        private ObservableRangeCollection<PieceType> _lstPieceTypes;
        /// <summary>
        /// Current mode selections. Assigning a non-null value through the property also writes its
        /// id to the matching default-mode setting.
        /// </summary>
        private Mode _selectedMode;
        private Mode _transactSelectedMode;
        /// <summary>
        /// Quantity option positions. The constructor seeds them from PieceOptQte and InvQteOption,
        /// and the setters write back only non-negative values.
        /// </summary>
        private int _pickerPieceOptQteSelectedIndex;
        private int _pickerInvOptQteSelectedIndex;
        /// <summary>
        /// Default piece type selections for normal and quick-add creation, each paired with its
        /// index in LstPieceTypes.
        /// </summary>
        private int _pieceCreatePceDefPtSelectedIndex;
        private PieceType _selectedPieceCreatePceDefPt;
        private int _qaCreatePceDefPtSelectedIndex;
        private PieceType _selectedQaCreatePceDefPt;
        /// <summary>
        /// Default action and theme selections, each paired with an index into LstActions or
        /// LstThemes.
        /// </summary>
        private LookupItem _selectedDefaultAction;
        private LookupItem _selectedTheme;
        private int _defaultActionSelectedIndex;
        private int _themeSelectedIndex;
        /// <summary>
        /// A second selection that also writes DefaultEtalageModelId, alongside
        /// _selectedEtalageModel.
        /// </summary>
        private PrintModel _selectedPrintModel;
        /// <summary>
        /// The Bluetooth device picked from Devices and its position. Only the device's Address is
        /// stored in settings.
        /// </summary>
        private Blue2thDevice _selectedBtDevice;
        private int _selectedBtDeviceIndex;
        /// <summary>
        /// Printer type shown by the picker. Changing it stores PrinterType and recomputes the two
        /// panel flags.
        /// </summary>
        private int _printerSelectedIndex;
        /// <summary>
        /// Visibility flags derived from the printer type by PrinterTypeSelected and never stored
        /// in settings.
        /// </summary>
        private bool _isNetworkPanelVisible;
        private bool _isListBluetoothDevicesPanelVisible;
        private ObservableCollection<Blue2thDevice> _devices;
        private DelegateCommand _printTestTextCommand;
        private DelegateCommand _refreshBluetoothDevicesCommand;
        private DelegateCommand _browseLogoCommand;
        /// <summary>
        /// Error text shown under the logo preview. BrowseLogo blanks it before picking and sets it
        /// from the result afterwards.
        /// </summary>
        private string _logoErrorMsg;
        private DelegateCommand _importLogoCommand;
        private DelegateCommand _deleteLogoCommand;
        /// <summary>
        /// One template list per print target. Each is filled by its own Load*Models method from
        /// the report service.
        /// </summary>
        private ObservableCollection<PrintModel> _etalagePrintModels;
        private ObservableCollection<PrintModel> _codeBarrePrintModels;
        private ObservableCollection<PrintModel> _transactPrintModels;
        private ObservableCollection<PrintModel> _piecePrintModels;
        private ObservableCollection<PrintModel> _piecePrintHtmlModels;
        private ObservableCollection<PrintModel> _transactPrintHtmlModels;
        private ObservableCollection<PrintModel> _chrgsPrintModels;
        /// <summary>
        /// Selected template and picker index for each list. Assigning a selected model writes its
        /// id to the matching default setting only when the id differs.
        /// </summary>
        private PrintModel _selectedEtalageModel;
        private PrintModel _selectedTransactModel;
        private int _etalageModelSelecedIndex;
        private int _transactModelSelecedIndex;
        private PrintModel _selectedCodeBarreModel;
        private int _codeBarreModelSelecedIndex;
        private PrintModel _selectedPieceModel;
        private PrintModel _selectedPieceHtmlModel;
        private PrintModel _selectedTransactHtmlModel;
        private PrintModel _selectedChrgModel;
        private int _pieceModelSelecedIndex;
        private int _pieceHtmlModelSelecedIndex;
        private int _transactHtmlModelSelecedIndex;
        private int _chargModelSelecedIndex;
        private DelegateCommand _importReportsCommand;
        /// <summary>
        /// Order matters here. _eventAggregator must be assigned before LoadDataStorageList at the
        /// end, because that method publishes StorageChangedEvent through it.
        /// </summary>
        public AdvSettingsPageViewModel(IDependencyAg dependencyAg, IBlue2Th bluetooth,
            IPrintingService printingService, IPieceDataService dataService, ITheTheme theTheme,IDropBoxService dropBoxService,
            ICleanMgr cleanMgr, IPrefsService prefsService) : base(dependencyAg)
        {
            // Most services come from the aggregate dependency. Bluetooth, printing, data, theme,
            // Dropbox, clean and preference services are injected directly.
            _databaseManager = dependencyAg.DatabaseManager;
            _notifUserService = dependencyAg.NotifUserService;
            _appSettings = dependencyAg.AppSettings;
            _ftpService = dependencyAg.FtpService;
            _printReports = dependencyAg.PrintReports;
            _bluetooth = bluetooth;
            _printingService = printingService;
            _licenseManager = dependencyAg.LicenseManager;
            _dataService = dataService;
            _theTheme = theTheme;
            _dropBoxService = dropBoxService;
            _cleanMgr = cleanMgr;
            _prefsService = prefsService;
            _syncherService = dependencyAg.SyncherService;
            _synchService = dependencyAg.SynchService;
            _connectivityService = dependencyAg.ConnectivityService;
            _permissionServiceEx = dependencyAg.PermissionServiceEx;
            _fileHelper = dependencyAg.FileHelper;
            _eventAggregator = dependencyAg.EventAggregator;
            // The page title is a fixed constant rather than a navigation parameter.
            Title = Constants.Advanced;
            _userManagerService = dependencyAg.UserManager;
            // Copied once from the user manager while the view model is built.
            IsAdminConnected = dependencyAg.UserManager.IsAdminConnected;
            // The price picker reads AppSettings.PriceToLoad and writes it straight back through
            // the setter. The only effect is a change notification.
            PriceToLoadSelectedIndex = AppSettings.PriceToLoad;
            // The quantity pickers start from the stored options: the pickers hand their first index
            // back as soon as they are bound, and it would overwrite the option.
            _pickerPieceOptQteSelectedIndex = AppSettings.PieceOptQte;
            _pickerInvOptQteSelectedIndex = AppSettings.InvQteOption;
            // Runs so both storage flags hold the right value before the view binds. It also
            // publishes StorageChangedEvent while the object is still being constructed.
            LoadDataStorageList();
        }

        /// <summary>
        /// Runs the base initialisation first and then Init, so the template lists and printer
        /// panels are built after the base class has handled the navigation parameters.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            Init();
        }

        public string OldPwd 
        {
            get => _oldPwd;
            set => SetProperty(ref _oldPwd, value);
        }

        public string NewPwd
        {
            get => _newPwd;
            set => SetProperty(ref _newPwd, value);
        }

        public string ConfirmPwd
        {
            get => _confirmPwd;
            set => SetProperty(ref _confirmPwd, value);
        }

        #region Dropbox

        /// <summary>
        /// Starts the Dropbox PKCE sign-in. Without an app key it shows an error and stops before
        /// any loading indicator appears. On success the authorize URL is put into WvSource so the
        /// bound web view navigates to it.
        /// </summary>
        public void _PrepareLogin()
        {
            // Checked through the injected settings service. An empty key shows a problem toast
            // and returns before ShowLoading, so no indicator is left to hide.
            if (string.IsNullOrEmpty(_appSettings.DbxAppKey))
            {
                _notifUserService.DisplayToast(Constants.DbxTitle, Constants.DbxApiKeyCannotBeNull,
                    Constants.NotifType.NtProblem);
                return;
            }

            try
            {
                // ShowLoading is given null, so the indicator appears without a message.
                _notifUserService.ShowLoading(null);
                // This return still runs the finally block, so the loading indicator is always
                // hidden again.
                if (_pkce == null) return;
                // DbxLogin receives the shared _pkce instance, the same one ProcessCodeFlowAsync
                // later uses to exchange the returned code.
                var res = _dropBoxService.DbxLogin(_pkce);
                if (res.Success)
                {
                    // res.Data is cast to Uri. WebViewSource converts a Uri implicitly, so the web
                    // view loads that address.
                    WvSource = (Uri) res.Data;
                    return;
                }

                // Reached only when DbxLogin reports failure. WvSource keeps its previous value,
                // so the web view does not navigate.
                _notifUserService.DisplayToast(Constants.DbxTitle, res.GetAllMessagesFormatted(),
                    Constants.NotifType.NtProblem);

            }
            finally
            {
                _notifUserService.HideLoading();
            }
        }

        /// <summary>
        /// Written only by _PrepareLogin after a successful login. The view binds this value as the
        /// web view source.
        /// </summary>
        public WebViewSource WvSource
        {
            get => _wvSource;
            set => SetProperty(ref _wvSource, value);
        }

        public DelegateCommand DbxTestConnectionCommand =>
            _dbxTestConnectionCommand ?? (_dbxTestConnectionCommand = new DelegateCommand(_DbxTestConnectionCommand));

        /// <summary>
        /// Tests the Dropbox link and shows the result as an info or error toast. The indicator is
        /// hidden in finally.
        /// </summary>
        private async void _DbxTestConnectionCommand()
        {
            try
            {
                // The indicator is shown with the TestConnection text. If TestConnectionAsync
                // throws, the toast is skipped but the finally block still hides the indicator.
                _notifUserService.ShowLoading(Constants.TestConnection);
                var res = await _dropBoxService.TestConnectionAsync();
                // The toast style follows the result: NtNormal on success and NtProblem on
                // failure, with the service's own messages as the body.
                _notifUserService.DisplayToast(
                    Constants.DbxTitle, res.GetAllMessagesFormatted(),
                    res.Success ? Constants.NotifType.NtNormal : Constants.NotifType.NtProblem);
            }
            finally
            {
                _notifUserService.HideLoading();
            }
        }

        public DelegateCommand ClearRefreshTokenCommand =>
            _clearRefreshToken ?? (_clearRefreshToken = new DelegateCommand(_ClearRefreshTokenCommand));

        /// <summary>
        /// Unlinks the Dropbox account only after the user confirms. The tokens and the app key are
        /// cleared first, then local data is wiped through the clean manager. Because the property
        /// setters are used, each cleared field also raises its change notification.
        /// </summary>
        private async void _ClearRefreshTokenCommand()
        {
            // Declining the confirmation leaves the tokens, the key and local data untouched.
            if (!await _notifUserService.DisplayConfirmDialogAsync(Constants.RemoveDbxAccountTitle,
            Constants.RemoveDbxAccountMsg, Constants.ConfirmYes, Constants.ConfirmNo)) return;
            // The values are cleared through the properties rather than the injected settings
            // service, so each bound field refreshes. DbxUserId is not touched here.
            DbxRefreshToken = string.Empty;
            DbxAccessToken = string.Empty;
            DbxAppKey = string.Empty;
            //Clean all local data
            _cleanMgr.Clean();
        }

        #endregion

        #region Change pwd

        public DelegateCommand ChangePwCommand =>
            _changePwCommand ?? (_changePwCommand = new DelegateCommand(ChangePw));

        /// <summary>
        /// Does nothing unless the old and new passwords both have a value. The confirmation must
        /// match the new password exactly. The fields are cleared only after a successful change,
        /// and the result is always shown as a toast.
        /// </summary>
        private void ChangePw()
        {
            // If either the new or the old password lacks a value, the method ends without any
            // message. A missing confirmation is caught by the next check instead, because it
            // compares unequal to a filled NewPwd.
            if (!NewPwd.HasValue() || !OldPwd.HasValue()) return;
            if (NewPwd != ConfirmPwd)
            {
                // The dialog task is discarded, so the method returns at once without waiting for
                // the user to close the dialog.
                _ = _notifUserService.DisplayDialogAsync(Constants.Pwd, Constants.PwdsNottheSame);
                return;
            }
            // The user manager decides whether the change is accepted. Only its Success flag and
            // messages are used here.
            var res = _userManagerService.ChangePwd(OldPwd, NewPwd);
            if (res.Success)
            {
                // The locally kept credential is a hash of the new password rather than the text
                // itself. It is written before the entry fields are blanked.
                _appSettings.CryptedPwd = SecurityUtils.GetHash(NewPwd);
                OldPwd = string.Empty;
                NewPwd = string.Empty;
                ConfirmPwd = string.Empty;
            }
            // The toast is shown in both cases. On failure the three entries keep their text, so
            // the user can correct them.
            _notifUserService.DisplayToast(Constants.Pwd, res.GetAllMessagesFormatted(),
                res.Success ? Constants.NotifType.NtNormal : Constants.NotifType.NtProblem);
        }

        #endregion

        #region Backup and restore

        /// <summary>
        /// Handles values returned from pages this screen navigated to. The loop body runs at most
        /// once and every path ends in break or return, so it behaves like a guarded if block. A
        /// restore request (BakParam) wins over a backup name (UserInput). Only when neither key is
        /// present, or the parameters are null or empty, does the base class see them.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            while (parameters != null)
            {
                // An empty parameter set leaves the loop and is forwarded to the base class.
                if (!parameters.Any()) break;
                if (parameters.ContainsKey(Constants.BakParam))
                {
                     // SetBakAsync is fired without awaiting it, so CollectData returns before the
                     // confirm dialog is answered. Any exception it throws is not observed here.
                     _ = SetBakAsync((string) parameters[Constants.BakParam]);
                        return;
                }

                // Without a UserInput key the loop ends, and the parameters go to the base class
                // like any other navigation result.
                if (!parameters.ContainsKey(Constants.UserInput)) break;
                // The text typed into InputPage becomes the backup path and is passed to the
                // database manager as is.
                _bakFullPath = parameters.GetValue<string>(Constants.UserInput);
                // Backup runs synchronously with the entered text. An empty name is not filtered
                // out here and reaches the database manager as is.
                Backup();
                return;
            }
            base.CollectData(parameters);
        }
        
        public DelegateCommand BackupDatabaseCommand =>
            _backupDatabaseCommand ?? (_backupDatabaseCommand = new DelegateCommand(BackupDatabase));

        /// <summary>
        /// Opens the user input page as a plain text entry with the password mask turned off. The entered
        /// name comes back through CollectData under UserInput, and that triggers Backup.
        /// </summary>
        private async void BackupDatabase()
        {
            // The await covers only the navigation. The backup itself happens later, when the
            // prompt page returns its value through CollectData.
            await NavigationService.NavigateAsync(
                Pages.AskAdminPwdPage,
                new NavigationParameters {
                    {Constants.TitleParam, Constants.Backup},
                    {Constants.IsEntryPwdParam, false},
                    {Constants.IsTypeTextParam, true}
                },
                useModalNavigation: false, animated: UseAnimation);
        }

        private void Backup()
        {
            // The result's messages are shown whether or not the backup succeeded. Only the toast
            // style changes, NtNormal or NtProblem.
            var res = _databaseManager.Backup(_bakFullPath);
            _notifUserService.DisplayToast(Constants.Backup, res.GetAllMessagesFormatted(), res.Success
                ? Constants.NotifType.NtNormal
                : Constants.NotifType.NtProblem);
        }

        public DelegateCommand RestoreDatabaseCommand =>
            _restoreDatabaseCommand ?? (_restoreDatabaseCommand = new DelegateCommand(RestoreDatabase));

        /// <summary>
        /// Opens the backup list page. The file the user chooses returns through CollectData under
        /// BakParam and is then restored by SetBakAsync.
        /// </summary>
        private async void RestoreDatabase()
        {
            // Only navigation happens here. The chosen file name comes back later under BakParam.
            await NavigationService.NavigateAsync(Pages.PopBackupsPage,
                useModalNavigation: false, animated: UseAnimation);
        }

        /// <summary>
        /// Restores the database from a backup file. The checks run in a fixed order: the extension
        /// first, then a confirmation warning that the current data will be erased, then the
        /// restore itself. On failure a blocking dialog shows the messages and nothing else
        /// changes.
        /// </summary>
        private async Task SetBakAsync(string fileName)
        {
            // A name that fails the extension test never reaches the confirmation dialog, so
            // nothing is erased.
            if (!IsBakUri(fileName))
            {
                _notifUserService.DisplayToast(Constants.BddRestoreTitle,
                    Constants.BddRestoreInvalidFormat, Constants.NotifType.NtProblem);
               return;
            }
            //Ask confirm for clear all data exist
            if(!await _notifUserService.DisplayConfirmDialogAsync(Constants.BddRestoreTitle,
            Constants.RestoreEraseBdd, AuxFonts.FaCheck, AuxFonts.FaClose)) return;
            // Restore receives the same name that passed IsBakUri, unchanged.
            var res = _databaseManager.Restore(fileName);
            if (!res.Success)
            {
                await _notifUserService.DisplayDialogAsync(
                    Constants.BddRestoreTitle,
                    res.GetAllMessagesFormatted());
                return;
            }
            // The success toast is shown before the auxiliary lists are rebuilt.
            _notifUserService.DisplayToast(Constants.BddRestoreTitle,
                Constants.RestoreDoneSuccessfully, Constants.NotifType.NtNormal);
            // After a successful restore the cached auxiliary lists are rebuilt from the restored
            // data, so modes and piece types match the new database.
            AuxHelpers.InitAux(_dataService);
        }

        /// <summary>
        /// Accepts a name only if it has a value and ends with the backup extension. The comparison
        /// is ordinal and case-sensitive, so "x.BAK" fails when the constant is lower case.
        /// </summary>
        private bool IsBakUri(string str)
            => str.HasValue() && str.EndsWith(Constants.ExtBackupDatabaseFilename);

        #endregion

        public DelegateCommand CleanDbCommand =>
            _cleanDbCommand ?? (_cleanDbCommand = new DelegateCommand(CleanDb));

        /// <summary>
        /// Asks once and cleans the database if the user confirms. The break makes the while act as
        /// an if. CleanDatabase receives false.
        /// </summary>
        private async void CleanDb()
        {
            // If the user declines, the loop condition is false and the body never runs, so a
            // cancel shows no toast.
            while (await _notifUserService.DisplayConfirmDialogAsync(Constants.ClearDataTitle, Constants.ClearDataMessage))
            {
                var res = _databaseManager.CleanDatabase(false);
                // The toast uses NtNormal on success, whereas ShrinkDb and ReCreateDatabase use
                // NtSuccess.
                _notifUserService.DisplayToast(Constants.ClearDataTitle, res.GetAllMessagesFormatted(),
                    res.Success ? Constants.NotifType.NtNormal : Constants.NotifType.NtProblem);
                break;
            }
        }

        public DelegateCommand ShrinkDbCommand =>
            _shrinkDbCommand ?? (_shrinkDbCommand = new DelegateCommand(ShrinkDb));

        /// <summary>
        /// Asks once and compacts the database if confirmed. The break limits it to a single run.
        /// </summary>
        private async void ShrinkDb()
        {
            while (await _notifUserService.DisplayConfirmDialogAsync(Constants.CompactTitle, Constants.CompactMessage))
            {
                // ShrinkDb takes no arguments and runs synchronously after the dialog closes.
                var res = _databaseManager.ShrinkDb();
                _notifUserService.DisplayToast(Constants.CompactTitle, res.GetAllMessagesFormatted(),
                    res.Success ? Constants.NotifType.NtSuccess : Constants.NotifType.NtProblem);
                break;
            }
        }
        public DelegateCommand RecreateDatabaseCommand =>
            _recreateDbCommand ?? (_recreateDbCommand = new DelegateCommand(ReCreateDatabase));

        /// <summary>
        /// Rebuilds the database after two questions. The first confirms the deletion. The answer
        /// to the second, about configurations, is passed to ReCreateDatabase as its flag.
        /// Declining the second still rebuilds, with the flag set to false.
        /// </summary>
        private async void ReCreateDatabase()
        {
            while (await _notifUserService.DisplayConfirmDialogAsync(Constants.DeleteDatabaseTitle,
                Constants.DeleteDatabaseMessage))
            {
                // This question is asked only after the deletion is accepted. No further
                // confirmation follows it, so the rebuild starts as soon as it is answered.
                var importConfigs = await _notifUserService.DisplayConfirmDialogAsync(
                    Constants.ImportConfigsTitle, Constants.ImportConfigsMessage);
                // The database manager receives the boolean answer directly. Both answers lead to
                // a rebuild.
                var res = _databaseManager.ReCreateDatabase(importConfigs);
                _notifUserService.DisplayToast(Constants.DeleteDatabaseTitle, res.GetAllMessagesFormatted(),
                    res.Success ? Constants.NotifType.NtSuccess : Constants.NotifType.NtProblem);
                break;
            }
        }

        /// <summary>
        /// Like the other setting toggles that follow, this writes straight through to AppSettings
        /// with no validation and no dependency on other flags.
        /// </summary>
        public bool AllowModifyInfosProds
        {
            get => AppSettings.AllowModifyInfosProds;
            set
            {
                AppSettings.AllowModifyInfosProds = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowModifyInfosTiers
        {
            get => AppSettings.AllowModifyInfosTiers;
            set
            {
                AppSettings.AllowModifyInfosTiers = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowModifySynchCmds
        {
            get => AppSettings.AllowModifySynchCmds;
            set
            {
                AppSettings.AllowModifySynchCmds = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowPmp
        {
            get => AppSettings.ShowPmp;
            set
            {
                AppSettings.ShowPmp = value;
                RaisePropertyChanged();
            }
        }

        public bool CanCreateSpecialPieces
        {
            get => AppSettings.CanCreateSpecialPieces;
            set
            {
                AppSettings.CanCreateSpecialPieces = value;
                RaisePropertyChanged();
            }
        }

        public bool CanCreateStockPieces
        {
            get => AppSettings.CanCreateStockPieces;
            set
            {
                AppSettings.CanCreateStockPieces = value;
                RaisePropertyChanged();
            }
        }

        public bool CanCreateFiscPieces
        {
            get => AppSettings.CanCreateFiscPieces;
            set
            {
                AppSettings.CanCreateFiscPieces = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowRemoveSynchCmds
        {
            get => AppSettings.AllowRemoveSynchCmds;
            set
            {
                AppSettings.AllowRemoveSynchCmds = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The name is used as it stands. Like its neighbours, it is a plain pass-through toggle.
        /// </summary>
        public bool AllowRemoveSynchEnttzFromQualatra
        {
            get => AppSettings.AllowRemoveSynchEnttzFromQualatra;
            set
            {
                AppSettings.AllowRemoveSynchEnttzFromQualatra = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowModifyPrice
        {
            get => AppSettings.AllowModifyPrice;
            set
            {
                AppSettings.AllowModifyPrice = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowModifyTiersPosition
        {
            get => AppSettings.AllowModifyTiersPosition;
            set
            {
                AppSettings.AllowModifyTiersPosition = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowAddNewProduit
        {
            get => AppSettings.AllowAddNewProduit;
            set
            {
                AppSettings.AllowAddNewProduit = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowAddNewTiers
        {
            get => AppSettings.AllowAddNewTiers;
            set
            {
                AppSettings.AllowAddNewTiers = value;
                RaisePropertyChanged();
            }
        }

        public bool CmdMaskAsLivree
        {
            get => AppSettings.CmdMaskAsLivree;
            set
            {
                AppSettings.CmdMaskAsLivree = value;
                RaisePropertyChanged();
            }
        }

        public bool CmdMaskAsNonLivree
        {
            get => AppSettings.CmdMaskAsNonLivree;
            set
            {
                AppSettings.CmdMaskAsNonLivree = value;
                RaisePropertyChanged();
            }
        }

        public bool EnableGestionMultiTarif
        {
            get => AppSettings.EnableGestionMultiTarif;
            set
            {
                AppSettings.EnableGestionMultiTarif = value;
                RaisePropertyChanged();
            }
        }

        public bool IsMarkItemsAsNotSent
        {
            get => AppSettings.IsMarkItemsAsNotSent;
            set
            {
                AppSettings.IsMarkItemsAsNotSent = value;
                RaisePropertyChanged();
            }
        }

        public bool CanEditAprovedEntities
        {
            get => AppSettings.CanEditAprovedEntities;
            set
            {
                AppSettings.CanEditAprovedEntities = value;
                RaisePropertyChanged();
            }
        }

        public bool RemoveApprovedChargDech
        {
            get => AppSettings.RemoveApprovedChargDech;
            set
            {
                AppSettings.RemoveApprovedChargDech = value;
                RaisePropertyChanged();
            }
        }

        public bool CreateTransactDecWithoutTiers
        {
            get => AppSettings.CreateTransactDecWithoutTiers;
            set
            {
                AppSettings.CreateTransactDecWithoutTiers = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The stored value is the picker position itself. Reordering the picker's items would
        /// change which choice a saved number selects.
        /// </summary>
        public int PriceToLoadSelectedIndex
        {
            get => AppSettings.PriceToLoad;
            set
            {
                AppSettings.PriceToLoad = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Switching storage is ignored for null or for an unchanged value, so the storage-changed
        /// event is published only when the value really changes.
        /// </summary>
        public string DataStorage
        {
            get => AppSettings.DataStorage;
            set
            {
                // For example, if DataStorage already holds the FTP value and the view assigns
                // that value again, the setter returns at once. No notification is raised and no
                // event is published.
                if (value == null || AppSettings.DataStorage == value) return;
                AppSettings.DataStorage = value;
                RaisePropertyChanged();
                // Recomputes both flags and publishes StorageChangedEvent right after the new
                // value is written, so subscribers read the new storage.
                LoadDataStorageList();
            }
        }

        /// <summary>
        /// Derives the two mutually exclusive storage flags. The comparison with DataStorageDbx is
        /// case-insensitive, and any other value selects FTP, so exactly one flag is true. It runs
        /// in the constructor too, which means AppSettings.DataStorage must not be null at
        /// construction. Every call publishes StorageChangedEvent.
        /// </summary>
        private void LoadDataStorageList()
        {
            // The stored value is lower-cased with the current culture and compared ordinally with
            // DbxStorage, so the stored case is ignored only when DbxStorage is itself lower case.
            if (AppSettings.DataStorage.ToLower() == DbxStorage)
            {
                DbxDataStorage = true;
                FtpDataStorage = false;
            }
            else
            {
                FtpDataStorage = true;
                DbxDataStorage = false;
            }
            // SetProperty already raises these when the value changes. The extra raises make sure
            // both flags are refreshed even when they did not change.
            RaisePropertyChanged(nameof(DbxDataStorage));
            RaisePropertyChanged(nameof(FtpDataStorage));
            // Published on every call, even when the flags have not changed, so subscribers may
            // receive it more than once for the same storage.
            _eventAggregator.GetEvent<StorageChangedEvent>().Publish();
        }

        /// <summary>
        /// Assigning this flag from the view does not change DataStorage. Only LoadDataStorageList
        /// links the flags to the setting.
        /// </summary>
        public bool DbxDataStorage
        {
            get => _dbxDataStorage;
            set => SetProperty(ref _dbxDataStorage, value);
        }

        public bool FtpDataStorage
        {
            get =>_ftpDataStorage;
            set => SetProperty(ref _ftpDataStorage, value);
        }
        
        /// <summary>
        /// The FTP connection values are only stored here. TestFtpConnectionCommand passes none of
        /// them to the FTP service as arguments.
        /// </summary>
        public string Server 
        { 
            get => AppSettings.Server; 
            set  
            {
                AppSettings.Server=value;
                RaisePropertyChanged();
            } 
        }
        
        public string RemoteDirectoryConfigsPath 
        { 
            get => AppSettings.RemoteDirectoryConfigsPath; 
            set  
            {
                AppSettings.RemoteDirectoryConfigsPath=value;
                RaisePropertyChanged();
            } 
        }
        
        /// <summary>
        /// Port and timeout are stored as bound integers. No range check happens here, so zero or
        /// negative values are kept as given.
        /// </summary>
        public int DefaultPort 
        { 
            get => AppSettings.DefaultPort; 
            set  
            {
                AppSettings.DefaultPort=value;
                RaisePropertyChanged();
            } 
        }
        
        public int Timeout 
        { 
            get => AppSettings.Timeout; 
            set  
            {
                AppSettings.Timeout=value;
                RaisePropertyChanged();
            } 
        }
        
        public string UserName 
        { 
            get => AppSettings.UserName; 
            set  
            {
                AppSettings.UserName=value;
                RaisePropertyChanged();
            } 
        }
        
        /// <summary>
        /// Stored as entered in AppSettings. This is separate from CryptedPwd, which ChangePw fills
        /// with a hash.
        /// </summary>
        public string Password 
        { 
            get => AppSettings.Password; 
            set  
            {
                AppSettings.Password=value;
                RaisePropertyChanged();
            } 
        }
        
        public string RemoteDirectoryImportPath 
        { 
            get => AppSettings.RemoteDirectoryImportPath; 
            set  
            {
                AppSettings.RemoteDirectoryImportPath=value;
                RaisePropertyChanged();
            } 
        }
        
        public string RemoteDirectoryExportPath 
        { 
            get => AppSettings.RemoteDirectoryExportPath; 
            set  
            {
                AppSettings.RemoteDirectoryExportPath=value;
                RaisePropertyChanged();
            } 
        }
        
        public string RemoteDirectoryPhotoPath 
        { 
            get => AppSettings.RemoteDirectoryPhotoPath; 
            set  
            {
                AppSettings.RemoteDirectoryPhotoPath=value;
                RaisePropertyChanged();
            } 
        }

        public DelegateCommand TestFtpConnectionCommand =>
            _testFtpCommand ?? (_testFtpCommand = new DelegateCommand(_TestFtpConnectionCommand));

        /// <summary>
        /// The loading indicator is disposed as soon as the test returns, before the toast appears.
        /// The toast is titled with the Backup constant.
        /// </summary>
        private async void _TestFtpConnectionCommand()
        {
            OperationResults res;
            // The using block disposes the loading handle when the await completes. If
            // TestConnection throws, the handle is still disposed but the toast is skipped. res is
            // declared outside the block so it survives the using scope.
            using (_notifUserService.DisplayLoading(Constants.LoadingMessage))
            { 
                res = await _ftpService.TestConnection();
            }
            _notifUserService.DisplayToast(Constants.Backup, res.GetAllMessagesFormatted(),
                res.Success ? Constants.NotifType.NtNormal : Constants.NotifType.NtProblem);
        }

        public string RemoteDirectorySynthesesPath 
        { 
            get => AppSettings.RemoteDirectorySynthesesPath; 
            set  
            {
                AppSettings.RemoteDirectorySynthesesPath=value;
                RaisePropertyChanged();
            } 
        }
        
        public string RemoteDirectoryReportsPath 
        { 
            get => AppSettings.RemoteDirectoryReportsPath; 
            set  
            {
                AppSettings.RemoteDirectoryReportsPath=value;
                RaisePropertyChanged();
            } 
        }
        
        /// <summary>
        /// The company identity fields from here to Compte2 are pass-through text settings with no
        /// format checks in this class.
        /// </summary>
        public string RaisonSociale 
        { 
            get => AppSettings.RaisonSociale; 
            set  
            {
                AppSettings.RaisonSociale=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Line2 
        { 
            get => AppSettings.Line2; 
            set  
            {
                AppSettings.Line2=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Adresse 
        { 
            get => AppSettings.Adresse; 
            set  
            {
                AppSettings.Adresse=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Tel 
        { 
            get => AppSettings.Tel; 
            set  
            {
                AppSettings.Tel=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Fax 
        { 
            get => AppSettings.Fax; 
            set  
            {
                AppSettings.Fax=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Email 
        { 
            get => AppSettings.Email; 
            set  
            {
                AppSettings.Email=value;
                RaisePropertyChanged();
            } 
        }
        
        public string SiteWeb 
        { 
            get => AppSettings.SiteWeb; 
            set  
            {
                AppSettings.SiteWeb=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Nis 
        { 
            get => AppSettings.Nis; 
            set  
            {
                AppSettings.Nis=value;
                RaisePropertyChanged();
            } 
        }
        
        public string IdFisc 
        { 
            get => AppSettings.IdFisc; 
            set  
            {
                AppSettings.IdFisc=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Nif 
        { 
            get => AppSettings.Nif; 
            set  
            {
                AppSettings.Nif=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Rc 
        { 
            get => AppSettings.Rc; 
            set  
            {
                AppSettings.Rc=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Ai 
        { 
            get => AppSettings.Ai; 
            set  
            {
                AppSettings.Ai=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Compte1 
        { 
            get => AppSettings.Compte1; 
            set  
            {
                AppSettings.Compte1=value;
                RaisePropertyChanged();
            } 
        }
        
        public string Compte2 
        { 
            get => AppSettings.Compte2; 
            set  
            {
                AppSettings.Compte2=value;
                RaisePropertyChanged();
            } 
        }
        
        /// <summary>
        /// The photo settings are raw values stored as bound. For example, a negative
        /// CustomPhotoSize or quality is kept exactly as entered.
        /// </summary>
        public bool IsPhotoDataCompressed 
        { 
            get => AppSettings.IsPhotoDataCompressed; 
            set  
            {
                AppSettings.IsPhotoDataCompressed=value;
                RaisePropertyChanged();
            } 
        }
        
        public int CustomPhotoSize 
        { 
            get => AppSettings.CustomPhotoSize; 
            set  
            {
                AppSettings.CustomPhotoSize=value;
                RaisePropertyChanged();
            } 
        }
        
        public int ImageFormat 
        { 
            get => AppSettings.ImageFormat; 
            set  
            {
                AppSettings.ImageFormat=value;
                RaisePropertyChanged();
            } 
        }
        
        public int PhotoCompressionQuality 
        { 
            get => AppSettings.PhotoCompressionQuality; 
            set  
            {
                AppSettings.PhotoCompressionQuality=value;
                RaisePropertyChanged();
            } 
        }        
        
        /// <summary>
        /// _PrepareLogin checks the key through the injected settings service, while this property
        /// reads the inherited AppSettings.
        /// </summary>
        public string DbxAppKey
        {
            get => AppSettings.DbxAppKey;
            set
            {
                AppSettings.DbxAppKey = value;
                RaisePropertyChanged();
            }
        }
        public string DbxRefreshToken
        {
            get => AppSettings.DbxRefreshToken;
            set
            {
                AppSettings.DbxRefreshToken = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Raises with an explicit nameof, which gives the same name the caller-member attribute
        /// would give.
        /// </summary>
        public string DbxAccessToken
        {
            get => AppSettings.DbxAccessToken;
            set
            {
                AppSettings.DbxAccessToken = value;
                RaisePropertyChanged(nameof(DbxAccessToken));
            }
        }
        public string DbxUserId
        {
            get => AppSettings.DbxUserId;
            set
            {
                AppSettings.DbxUserId = value;
                RaisePropertyChanged(nameof(DbxUserId));
            }
        }
        /// <summary>
        /// The lists are created on first read and then refilled in place by OtherInit.
        /// </summary>
        public ObservableRangeCollection<LookupItem> LstActions =>
            _lstActions ?? (_lstActions = new ObservableRangeCollection<LookupItem>());

        public ObservableRangeCollection<LookupItem> LstThemes =>
            _lstThemes ?? (_lstThemes = new ObservableRangeCollection<LookupItem>());

        public ObservableRangeCollection<Mode> Modes => 
            _modes ?? (_modes = new ObservableRangeCollection<Mode>());

        public ObservableRangeCollection<Mode> TransactModes => 
            _transactModes ?? (_transactModes = new ObservableRangeCollection<Mode>());

        public ObservableRangeCollection<PieceType> LstPieceTypes => 
            _lstPieceTypes ?? (_lstPieceTypes = new ObservableRangeCollection<PieceType>());

        /// <summary>
        /// Every picker index is reset to -1, meaning no selection, before OtherInit restores the
        /// saved choices. This keeps a stale index from surviving a re-initialisation. The printer
        /// index is taken straight from the stored printer type instead.
        /// </summary>
        protected override void ExtraInit()
        {
            // Setting -1 here does not touch PieceOptQte, because that setter writes only values
            // of zero or more. For example, a stored option 2 survives: the field goes to -1, and
            // OtherInit later sets it back to 2.
            PickerPieceOptQteSelectedIndex = -1;
            // The inventory setter also skips negative values, so InvQteOption is kept while the
            // picker shows no selection.
            PickerInvOptQteSelectedIndex = -1;
            PieceCreatePceDefPtSelectedIndex = -1;
            QaCreatePceDefPtSelectedIndex = -1;
            SelectedIndex = -1;
            DefaultActionSelectedIndex = -1;
            ThemeSelectedIndex = -1;
            // The PrinterSelectedIndex setter persists the type and toggles the panels only when
            // the value differs, so an unchanged type does nothing more here.
            PrinterSelectedIndex = AppSettings.PrinterType;
            OtherInit();
        }

        /// <summary>
        /// Fills the pickers and selects the saved defaults. If AuxHelpers has no modes, the method
        /// returns early, and piece types, default actions, quantity options and themes are then
        /// never loaded.
        /// </summary>
        private void OtherInit()
        {
            // Modes and TransactModes are filled from the same source, so both pickers offer
            // identical choices.
            Modes.Clear();
            Modes.AddRange(AuxHelpers.Modes);

            TransactModes.Clear();
            TransactModes.AddRange(AuxHelpers.Modes);

            if (!Modes.Any()) return;
            if (!TransactModes.Any()) return;

            // A saved id of zero or less means no default, and the picker is left at -1.
            var defModeId = AppSettings.DefaultModeId;

            //Master Modes
            if (defModeId > 0)
            {
                // Assigning SelectedMode writes DefaultModeId back through its setter. Here it
                // writes the same id, so the stored value is unchanged.
                SelectedMode = Modes.FirstOrDefault(
                    a => a.Id == AppSettings.DefaultModeId);
                // The selected item comes from the same list, so IndexOf returns its own position.
                // For example, with mode ids 3, 5 and 8 and DefaultModeId 5, SelectedIndex becomes
                // 1.
                if (SelectedMode != null)
                    SelectedIndex = Modes.IndexOf(Modes.FirstOrDefault(
                        a => a.Id == SelectedMode.Id));
            }

            //Transact Modes
            if (AppSettings.TransactDefaultModeId > 0)
            {
                // A stored id missing from the list gives null. The setter ignores null, so
                // TransactDefaultModeId keeps its old value and the index stays -1.
                TransactSelectedMode = TransactModes.FirstOrDefault(
                    a => a.Id == AppSettings.TransactDefaultModeId);
                if (TransactSelectedMode != null)
                    TransactSelectedIndex = TransactModes.IndexOf(TransactModes.FirstOrDefault(
                        a => a.Id == TransactSelectedMode.Id));
            }

            // LstPieceTypes is not cleared first, unlike the other lists. A second call to
            // OtherInit appends the piece types again.
            LstPieceTypes.AddAll(AuxHelpers.PieceTypes
                .OrderBy(a => a.Id).ToList());
            // Assigning the piece type runs PieceCreatePieceDefPtSelected, which writes the same
            // id back into PieceCreatePieceDefType.
            if (AppSettings.PieceCreatePieceDefType > 0)
            {
                SelectedPieceCreatePceDefPt = LstPieceTypes.FirstOrDefault(
                    a => a.Id == AppSettings.PieceCreatePieceDefType);
                if (SelectedPieceCreatePceDefPt != null)
                    PieceCreatePceDefPtSelectedIndex = LstPieceTypes.IndexOf(LstPieceTypes.FirstOrDefault(
                        a => a.Id == SelectedPieceCreatePceDefPt.Id));
            }

            // The quick-add default is looked up in the same LstPieceTypes list as the normal
            // default, so both pickers share one set of choices.
            if (AppSettings.QuickAddCreatePieceDefType > 0)
            {
                SelectedQaCreatePceDefPt = LstPieceTypes.FirstOrDefault(
                    a => a.Id == AppSettings.QuickAddCreatePieceDefType);
                if (SelectedQaCreatePceDefPt != null)
                    QaCreatePceDefPtSelectedIndex = LstPieceTypes.IndexOf(LstPieceTypes.FirstOrDefault(
                        a => a.Id == SelectedQaCreatePceDefPt.Id));
            }

            LstActions.Clear();
            // Every DefaultAction enum value becomes an item whose Id is its integer value and
            // whose label comes from Utils.GetActionText, in the order Utils.GetValues returns
            // them.
            LstActions.AddAll(Utils.GetValues<Constants.DefaultAction>().Select(
                a => new LookupItem
                {
                    Id = (int) a, Label = Utils.GetActionText(a)
                }).ToList());
            // Only the index is set, not SelectedDefaultAction. A stored action that matches no
            // enum value leaves the index at -1 from ExtraInit.
            var action = LstActions.FirstOrDefault(
                a => a.Id == AppSettings.DefaultAction);
            if (action != null)
                DefaultActionSelectedIndex = LstActions.IndexOf(action);

            // The stored quantity options are used directly as picker indices. A negative value
            // keeps the -1 set by ExtraInit.
            if (AppSettings.PieceOptQte >= 0)
                PickerPieceOptQteSelectedIndex =
                    AppSettings.PieceOptQte;
            if (AppSettings.InvQteOption >= 0)
                PickerInvOptQteSelectedIndex =
                    AppSettings.InvQteOption;
            
            LstThemes.Clear();
            // The theme list is built from every OSAppTheme value, and each Id is that enum value
            // cast to int. The stored DefaultTheme is matched against the same ints.
            LstThemes.AddAll(Utils.GetValues<OSAppTheme>().Select(
                a => new LookupItem()
                {
                    Id = (int) a,
                    Label = Utils.GetThemeText((int) a)
                }).ToList());
            var theme = LstThemes.FirstOrDefault(
                a => a.Id == AppSettings.DefaultTheme);
            // Only ThemeSelectedIndex is assigned here. SelectedTheme keeps its current value, so
            // SetThemeOfApp is not called from this point.
            if (theme != null) ThemeSelectedIndex = LstThemes.IndexOf(theme);
        }

        public bool BackupBeforeImport
        {
            get => AppSettings.BackupBeforeImport;
            set
            {
                AppSettings.BackupBeforeImport = value;
                RaisePropertyChanged();
            }
        }
        
        public bool IsCodeClisRequired
        {
            get => AppSettings.IsCodeClisRequired;
            set
            {
                AppSettings.IsCodeClisRequired = value;
                RaisePropertyChanged();
            }
        }
        
        public bool ShowHistoPrice
        {
            get => AppSettings.ShowHistoPrice;
            set
            {
                AppSettings.ShowHistoPrice = value;
                RaisePropertyChanged();
            }
        }

        public bool SecureSynch
        {
            get => AppSettings.SecureSynch;
            set
            {
                AppSettings.SecureSynch = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A view position only. Changing it persists nothing; only SelectedMode writes
        /// DefaultModeId.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public int TransactSelectedIndex
        {
            get => _transactSelectedIndex;
            set => SetProperty(ref _transactSelectedIndex, value);
        }

        /// <summary>
        /// Selecting a mode also persists its id as the default. A null selection keeps the
        /// previous default.
        /// </summary>
        public Mode SelectedMode
        {
            get => _selectedMode;
            set
            {
                SetProperty(ref _selectedMode, value);
                if (value != null)
                    AppSettings.DefaultModeId = value.Id;
            }
        }

        /// <summary>
        /// Follows the same rule as SelectedMode, for TransactDefaultModeId. A null value leaves
        /// the stored default as it was.
        /// </summary>
        public Mode TransactSelectedMode
        {
            get => _transactSelectedMode;
            set
            {
                SetProperty(ref _transactSelectedMode, value);
                if (value != null)
                    AppSettings.TransactDefaultModeId = value.Id;
            }
        }

        /// <summary>
        /// Decimal values are stored exactly as bound, with no bounds check, so a negative rate or
        /// maximum is accepted here.
        /// </summary>
        public decimal TauxTimbre
        {
            get => AppSettings.TauxTimbre;
            set
            {
                AppSettings.TauxTimbre = value;
                RaisePropertyChanged();
            }
        }

        public decimal MaxValueTimbre
        {
            get => AppSettings.MaxValueTimbre;
            set
            {
                AppSettings.MaxValueTimbre = value;
                RaisePropertyChanged();
            }
        }

        public bool CmdsComptabilserVersements
        {
            get => AppSettings.CmdsComptabilserVersements;
            set
            {
                AppSettings.CmdsComptabilserVersements = value;
                RaisePropertyChanged();
            }
        }

        public bool IsStockManagementEnabled
        {
            get => AppSettings.IsStockManagementEnabled;
            set
            {
                AppSettings.IsStockManagementEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysMinimizeGeneratedJsonFile
        {
            get => AppSettings.AlwaysMinimizeGeneratedJsonFile;
            set
            {
                AppSettings.AlwaysMinimizeGeneratedJsonFile = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// BackupDatabase and RestoreDatabase read this value for their animated argument, so a
        /// change takes effect on the next navigation they start.
        /// </summary>
        public bool UseAnimation
        {
            get => AppSettings.UseAnimation;
            set
            {
                AppSettings.UseAnimation = value;
                RaisePropertyChanged();
            }
        }

        public bool UseFocus
        {
            get => AppSettings.UseFocus;
            set
            {
                AppSettings.UseFocus = value;
                RaisePropertyChanged();
            }
        }

        public bool TiersExtendSearchOtherFields
        {
            get => AppSettings.TiersExtendSearchOtherFields;
            set
            {
                AppSettings.TiersExtendSearchOtherFields = value;
                RaisePropertyChanged();
            }
        }

        public bool ProdsExtendSearchOtherFields
        {
            get => AppSettings.ProdsExtendSearchOtherFields;
            set
            {
                AppSettings.ProdsExtendSearchOtherFields = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each search toggle is independent. Nothing here prevents turning all of them off at
        /// once.
        /// </summary>
        public bool IsSearchByCodeProduitEnabled
        {
            get => AppSettings.IsSearchByCodeProduitEnabled;
            set
            {
                AppSettings.IsSearchByCodeProduitEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByCodeSuppProduitEnabled
        {
            get => AppSettings.IsSearchByCodeSuppProduitEnabled;
            set
            {
                AppSettings.IsSearchByCodeSuppProduitEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByCodeColisIncluded
        {
            get => AppSettings.IsSearchByCodeColisIncluded;
            set
            {
                AppSettings.IsSearchByCodeColisIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByRefProduitEnabled
        {
            get => AppSettings.IsSearchByRefProduitEnabled;
            set
            {
                AppSettings.IsSearchByRefProduitEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByBcProduitEnabled
        {
            get => AppSettings.IsSearchByBcProduitEnabled;
            set
            {
                AppSettings.IsSearchByBcProduitEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool DisplayPvs
        {
            get => AppSettings.DisplayPvs;
            set
            {
                AppSettings.DisplayPvs = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByDesignProduitEnabled
        {
            get => AppSettings.IsSearchByDesignProduitEnabled;
            set
            {
                AppSettings.IsSearchByDesignProduitEnabled = value;
                RaisePropertyChanged();
            }
        }


        public bool IsSearchByCodeTiersIncluded
        {
            get => AppSettings.IsSearchByCodeTiersIncluded;
            set
            {
                AppSettings.IsSearchByCodeTiersIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSearchByNomTiersIncluded
        {
            get => AppSettings.IsSearchByNomTiersIncluded;
            set
            {
                AppSettings.IsSearchByNomTiersIncluded = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysShowInvDetailEditPage
        {
            get => AppSettings.AlwaysShowInvDetailEditPage;
            set
            {
                AppSettings.AlwaysShowInvDetailEditPage = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysDisplayAddOptionsInv
        {
            get => AppSettings.AlwaysDisplayAddOptionsInv;
            set
            {
                AppSettings.AlwaysDisplayAddOptionsInv = value;
                RaisePropertyChanged();
            }
        }

        public int PickerPieceOptQteSelectedIndex
        {
            get => _pickerPieceOptQteSelectedIndex;
            set
            {
                SetProperty(ref _pickerPieceOptQteSelectedIndex, value);
                // -1 is the empty picker that ExtraInit starts from, not an option.
                if (value >= 0) AppSettings.PieceOptQte = value;
            }
        }

        /// <summary>
        /// Unlike the piece picker, this setter assigns the field directly and always raises
        /// PropertyChanged, even for an unchanged value. A negative value is kept in the field but
        /// not written to InvQteOption.
        /// </summary>
        public int PickerInvOptQteSelectedIndex
        {
            get => _pickerInvOptQteSelectedIndex;
            set
            {
                _pickerInvOptQteSelectedIndex = value;
                if (value >= 0) AppSettings.InvQteOption = value;
                RaisePropertyChanged();
            }
        }
        
        public bool AlwaysShowPieceDetailEditPage
        {
            get => AppSettings.AlwaysShowPieceDetailEditPage;
            set
            {
                AppSettings.AlwaysShowPieceDetailEditPage = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysDisplayAddOptionsPiece
        {
            get => AppSettings.AlwaysDisplayAddOptionsPiece;
            set
            {
                AppSettings.AlwaysDisplayAddOptionsPiece = value;
                RaisePropertyChanged();
            }
        }

        public bool PieceDisplayQtePadAfterInsert
        {
            get => AppSettings.PieceDisplayQtePadAfterInsert;
            set
            {
                AppSettings.PieceDisplayQtePadAfterInsert = value;
                RaisePropertyChanged();
            }
        }

        public bool InvDisplayQtePadAfterInsert
        {
            get => AppSettings.InvDisplayQtePadAfterInsert;
            set
            {
                AppSettings.InvDisplayQtePadAfterInsert = value;
                RaisePropertyChanged();
            }
        }

        public bool QaDisplayQtePadAfterSelect
        {
            get => AppSettings.QaDisplayQtePadAfterSelect;
            set
            {
                AppSettings.QaDisplayQtePadAfterSelect = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysAskForPieceType
        {
            get => AppSettings.AlwaysAskForPieceType;
            set
            {
                AppSettings.AlwaysAskForPieceType = value;
                RaisePropertyChanged();
            }
        }

        public bool VisteAskForTypeTiers
        {
            get => AppSettings.VisteAskForTypeTiers;
            set
            {
                AppSettings.VisteAskForTypeTiers = value;
                RaisePropertyChanged();
            }
        }

        public bool FastCreateAskPieceType
        {
            get => AppSettings.FastCreateAskPieceType;
            set
            {
                AppSettings.FastCreateAskPieceType = value;
                RaisePropertyChanged();
            }
        }

        public bool AutoFillPiece
        {
            get => AppSettings.AutoFillPiece;
            set
            {
                AppSettings.AutoFillPiece = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysShowDispoInfos
        {
            get => AppSettings.AlwaysShowDispoInfos;
            set
            {
                AppSettings.AlwaysShowDispoInfos = value;
                RaisePropertyChanged();
            }
        }
        
        public bool AutoFillPieceAllType
        {
            get => AppSettings.AutoFillPieceAllType;
            set
            {
                AppSettings.AutoFillPieceAllType = value;
                RaisePropertyChanged();
            }
        }
        
        public bool UseQteColisIfProduitGereParColis
        {
            get => AppSettings.UseQteColisIfProduitGereParColis;
            set
            {
                AppSettings.UseQteColisIfProduitGereParColis = value;
                RaisePropertyChanged();
            }
        }

        public bool SearckByKw
        {
            get => AppSettings.SearckByKw;
            set
            {
                AppSettings.SearckByKw = value;
                RaisePropertyChanged();
            }
        }

        public bool DispAdvSrch
        {
            get => AppSettings.DispAdvSrch;
            set
            {
                AppSettings.DispAdvSrch = value;
                RaisePropertyChanged();
            }
        }

        public bool TiersSearckByKw
        {
            get => AppSettings.TiersSearckByKw;
            set
            {
                AppSettings.TiersSearckByKw = value;
                RaisePropertyChanged();
            }
        }

        public bool TiersDispAdvSrch
        {
            get => AppSettings.TiersDispAdvSrch;
            set
            {
                AppSettings.TiersDispAdvSrch = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Location values are stored as bound doubles. Their units and use are defined by the code
        /// that reads them.
        /// </summary>
        public double ToleratedDistance
        {
            get => AppSettings.ToleratedDistance;
            set
            {
                AppSettings.ToleratedDistance = value;
                RaisePropertyChanged();
            }
        }

        public double TimeoutGetCurrentPosition
        {
            get => AppSettings.TimeoutGetCurrentPosition;
            set
            {
                AppSettings.TimeoutGetCurrentPosition = value;
                RaisePropertyChanged();
            }
        }


        public double DesiredAccuracy
        {
            get => AppSettings.DesiredAccuracy;
            set
            {
                AppSettings.DesiredAccuracy = value;
                RaisePropertyChanged();
            }
        }

        public int SearchMaxDistance
        {
            get => AppSettings.SearchMaxDistance;
            set
            {
                AppSettings.SearchMaxDistance = value;
                RaisePropertyChanged();
            }
        }

        public bool IsTrafficEnabled
        {
            get => AppSettings.IsTrafficEnabled;
            set
            {
                AppSettings.IsTrafficEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Move and Remove for imported data are kept as opposites. Setting either one writes the
        /// inverse to the other and notifies both.
        /// </summary>
        public bool MoveImportedData
        {
            get => AppSettings.MoveImportedData;
            set
            {
                AppSettings.MoveImportedData = value;
                RaisePropertyChanged();
                AppSettings.RemoveImportedData = !value;
                RaisePropertyChanged(nameof(RemoveImportedData));
            }
        }


        /// <summary>
        /// Mirrors MoveImportedData. For example, setting this to true stores MoveImportedData as
        /// false and raises both notifications.
        /// </summary>
        public bool RemoveImportedData
        {
            get => AppSettings.RemoveImportedData;
            set
            {
                AppSettings.RemoveImportedData = value;
                RaisePropertyChanged();
                AppSettings.MoveImportedData = !value;
                RaisePropertyChanged(nameof(MoveImportedData));
            }
        }

        /// <summary>
        /// Each entity kind has its own pair of flags, one for checking proximity and one for
        /// saving the current location. The pairs do not affect one another.
        /// </summary>
        public bool PieceStockCheckProximite
        {
            get => AppSettings.PieceStockCheckProximite;
            set
            {
                AppSettings.PieceStockCheckProximite = value;
                RaisePropertyChanged();
            }
        }

        public bool PieceStockSaveCurrentLocation
        {
            get => AppSettings.PieceStockSaveCurrentLocation;
            set
            {
                AppSettings.PieceStockSaveCurrentLocation = value;
                RaisePropertyChanged();
            }
        }


        public bool PieceNonStockCheckProximite
        {
            get => AppSettings.PieceNonStockCheckProximite;
            set
            {
                AppSettings.PieceNonStockCheckProximite = value;
                RaisePropertyChanged();
            }
        }

        public bool PieceNonStockSaveCurrentLocation
        {
            get => AppSettings.PieceNonStockSaveCurrentLocation;
            set
            {
                AppSettings.PieceNonStockSaveCurrentLocation = value;
                RaisePropertyChanged();
            }
        }

        public bool VisiteCheckProximite
        {
            get => AppSettings.VisiteCheckProximite;
            set
            {
                AppSettings.VisiteCheckProximite = value;
                RaisePropertyChanged();
            }
        }

        public bool VisiteSaveCurrentLocation
        {
            get => AppSettings.VisiteSaveCurrentLocation;
            set
            {
                AppSettings.VisiteSaveCurrentLocation = value;
                RaisePropertyChanged();
            }
        }

        public bool TransactCheckProximite
        {
            get => AppSettings.TransactCheckProximite;
            set
            {
                AppSettings.TransactCheckProximite = value;
                RaisePropertyChanged();
            }
        }

        public bool TransactSaveCurrentLocation
        {
            get => AppSettings.TransactSaveCurrentLocation;
            set
            {
                AppSettings.TransactSaveCurrentLocation = value;
                RaisePropertyChanged();
            }
        }

        public bool IsUseCached
        {
            get => AppSettings.IsUseCached;
            set
            {
                AppSettings.IsUseCached = value;
                RaisePropertyChanged();
            }
        }

        public bool IsUpdateProdExtraInfos
        {
            get => AppSettings.IsUpdateProdExtraInfos;
            set
            {
                AppSettings.IsUpdateProdExtraInfos = value;
                RaisePropertyChanged();
            }
        }

        public bool IsUpdateTiersExtraInfos
        {
            get => AppSettings.IsUpdateTiersExtraInfos;
            set
            {
                AppSettings.IsUpdateTiersExtraInfos = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysAskEntityReadOnly
        {
            get => AppSettings.AlwaysAskEntityReadOnly;
            set
            {
                AppSettings.AlwaysAskEntityReadOnly = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysAskForDeleteItem
        {
            get => AppSettings.AlwaysAskForDeleteItem;
            set
            {
                AppSettings.AlwaysAskForDeleteItem = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A view position only. The stored default changes through SelectedPieceCreatePceDefPt.
        /// </summary>
        public int PieceCreatePceDefPtSelectedIndex
        {
            get => _pieceCreatePceDefPtSelectedIndex;
            set => SetProperty(ref _pieceCreatePceDefPtSelectedIndex, value);
        }

        /// <summary>
        /// The helper runs on every assignment, even one SetProperty treats as unchanged, and
        /// rewrites the same id in that case.
        /// </summary>
        public PieceType SelectedPieceCreatePceDefPt
        {
            get => _selectedPieceCreatePceDefPt;
            set
            {
                SetProperty(ref _selectedPieceCreatePceDefPt, value);
                PieceCreatePieceDefPtSelected();
            }
        }

        /// <summary>
        /// A null selection leaves the stored default piece type unchanged.
        /// </summary>
        private void PieceCreatePieceDefPtSelected()
        {
            if (SelectedPieceCreatePceDefPt != null)
                AppSettings.PieceCreatePieceDefType = SelectedPieceCreatePceDefPt.Id;
        }

        public int QaCreatePceDefPtSelectedIndex
        {
            get => _qaCreatePceDefPtSelectedIndex;
            set => SetProperty(ref _qaCreatePceDefPtSelectedIndex, value);
        }

        public PieceType SelectedQaCreatePceDefPt
        {
            get => _selectedQaCreatePceDefPt;
            set
            {
                SetProperty(ref _selectedQaCreatePceDefPt, value);
                QaCreatePieceDefPtSelected();
            }
        }

        /// <summary>
        /// A null selection leaves QuickAddCreatePieceDefType unchanged, matching the rule for the
        /// normal piece type.
        /// </summary>
        private void QaCreatePieceDefPtSelected()
        {
            if (SelectedQaCreatePceDefPt != null)
                AppSettings.QuickAddCreatePieceDefType =
                    SelectedQaCreatePceDefPt.Id;
        }

        /// <summary>
        /// Stores the item's Id, which is the DefaultAction enum value as an integer. A null
        /// selection keeps the stored action.
        /// </summary>
        public LookupItem SelectedDefaultAction
        {
            get => _selectedDefaultAction;
            set
            {
                SetProperty(ref _selectedDefaultAction, value);
                if (value != null)
                    AppSettings.DefaultAction = value.Id;
            }
        }

        /// <summary>
        /// The theme is applied only when the stored id really changes. Re-selecting the current
        /// theme, including during OtherInit, does not re-apply it.
        /// </summary>
        public LookupItem SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                SetProperty(ref _selectedTheme, value);
                if (value != null && AppSettings.DefaultTheme != value.Id)
                {
                    AppSettings.DefaultTheme = value.Id;
                    // DefaultTheme is written before SetThemeOfApp runs, so the theme service
                    // finds the new id if it reads that setting.
                    SetThemeOfApp();
                }
            }
        }
        public int DefaultActionSelectedIndex
        {
            get => _defaultActionSelectedIndex;
            set => SetProperty(ref _defaultActionSelectedIndex, value);
        }

        public int ThemeSelectedIndex
        {
            get => _themeSelectedIndex;
            set => SetProperty(ref _themeSelectedIndex, value);
        }
        
        public bool DisplayActionsPage
        {
            get => AppSettings.DisplayActionsPage;
            set
            {
                AppSettings.DisplayActionsPage = value;
                RaisePropertyChanged();
            }
        }

        public bool InitTransactMantantWithSolde
        {
            get => AppSettings.InitTransactMantantWithSolde;
            set
            {
                AppSettings.InitTransactMantantWithSolde = value;
                RaisePropertyChanged();
            }
        }

        public bool QaDisplayQtePad
        {
            get => AppSettings.QaDisplayQtePad;
            set
            {
                AppSettings.QaDisplayQtePad = value;
                RaisePropertyChanged();
            }
        }
        
        public bool QaResetAfterCreatePiece
        {
            get => AppSettings.QaResetAfterCreatePiece;
            set
            {
                AppSettings.QaResetAfterCreatePiece = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null is ignored, so the previous model stays selected. The chosen id is stored as the
        /// etalage default, the same setting used by SelectedEtalageModel.
        /// </summary>
        public PrintModel SelectedPrintModel
        {
            get => _selectedPrintModel;
            set
            {
                if (value == null) return;
                SetProperty(ref _selectedPrintModel, value);
                SelectedPrintTemplateModelChanged();
            }
        }

        private void SelectedPrintTemplateModelChanged()
        {
            // The nested ifs act as one condition: a selected model whose id differs from the
            // stored etalage id.
            if (SelectedPrintModel != null)
            if (SelectedPrintModel.Id!=DefaultEtalageModelId)
                DefaultEtalageModelId = SelectedPrintModel.Id;
        }
        

        public bool DisplayPrintParams
        {
            get => AppSettings.DisplayPrintParams;
            set
            {
                AppSettings.DisplayPrintParams = value;
                RaisePropertyChanged();
            }
        }

        public Blue2thDevice SelectedBtDevice
        {
            get => _selectedBtDevice;
            set
            {
                SetProperty(ref _selectedBtDevice, value);
                // The address is stored after the field changes, so a device picked from the list
                // is remembered by address rather than by position.
                SelectedBtDeviceSelected();
            }

        }

        /// <summary>
        /// Selecting a device stores its address. Clearing the selection keeps the last address.
        /// </summary>
        private void SelectedBtDeviceSelected()
        {
            if (SelectedBtDevice != null)
                BluetoothDeviceAddress = SelectedBtDevice.Address;
        }

        public int SelectedBtDeviceIndex
        {
            get => _selectedBtDeviceIndex;
            set => SetProperty(ref _selectedBtDeviceIndex, value);
        }

        /// <summary>
        /// Set either by choosing a device or directly. InitPrinterConfigurations later matches
        /// devices against this exact string.
        /// </summary>
        public string BluetoothDeviceAddress
        {
            get => AppSettings.BluetoothDeviceAddress;
            set
            {
                AppSettings.BluetoothDeviceAddress = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// The guard skips the work when the index is unchanged. A change persists the printer type
        /// and toggles the network and Bluetooth panels.
        /// </summary>
        public int PrinterSelectedIndex
        {
            get => _printerSelectedIndex;
            set
            {
                // Without this check SetProperty would return early anyway, but
                // PrinterTypeSelected would still run. The check skips both for an unchanged
                // index.
                if (_printerSelectedIndex != value)
                {
                    SetProperty(ref _printerSelectedIndex, value);
                    PrinterTypeSelected();
                }
            }
        }

        public string Footer1
        {
            get => AppSettings.Footer1;
            set
            {
                AppSettings.Footer1 = value;
                RaisePropertyChanged();
            }
        }

        public string Footer2
        {
            get => AppSettings.Footer2;
            set
            {
                AppSettings.Footer2 = value;
                RaisePropertyChanged();
            }
        }

        public string Footer3
        {
            get => AppSettings.Footer3;
            set
            {
                AppSettings.Footer3 = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysPrintInUppercase
        {
            get => AppSettings.AlwaysPrintInUppercase;
            set
            {
                AppSettings.AlwaysPrintInUppercase = value;
                RaisePropertyChanged();
            }
        }

        public bool PromotionEnabled
        {
            get => AppSettings.PromotionEnabled;
            set
            {
                AppSettings.PromotionEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool RemoveDiacritics
        {
            get => AppSettings.RemoveDiacritics;
            set
            {
                AppSettings.RemoveDiacritics = value;
                RaisePropertyChanged();
            }
        }

        public bool AlwaysPrintQteWithDecPoint
        {
            get => AppSettings.AlwaysPrintQteWithDecPoint;
            set
            {
                AppSettings.AlwaysPrintQteWithDecPoint = value;
                RaisePropertyChanged();
            }
        }

        public bool PrintTotals
        {
            get => AppSettings.PrintTotals;
            set
            {
                AppSettings.PrintTotals = value;
                RaisePropertyChanged();
            }
        }

        public bool PrintHeader
        {
            get => AppSettings.PrintHeader;
            set
            {
                AppSettings.PrintHeader = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowTotalUv
        {
            get => AppSettings.ShowTotalUv;
            set
            {
                AppSettings.ShowTotalUv = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// No format check is made on the address or port here. Both are stored as bound.
        /// </summary>
        public string PrinterIpAddress
        {
            get => AppSettings.PrinterIpAddress;
            set
            {
                AppSettings.PrinterIpAddress = value;
                RaisePropertyChanged();
            }
        }

        public int PrinterPort
        {
            get => AppSettings.PrinterPort;
            set
            {
                AppSettings.PrinterPort = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Loads the template pickers before the printer setup. It is called from Initialize after
        /// the base class has run.
        /// </summary>
        public void Init()
        {
            // The template lists are loaded before the printer setup, and each loader reselects
            // its stored default.
            InitReportsConfigurations();
            // Through the setter's guard, this does nothing when the index already equals
            // PrinterType.
            PrinterSelectedIndex = AppSettings.PrinterType;
            // Runs after the index is set, so its type-0 test reads the current printer type.
            InitPrinterConfigurations();
        }

        private void InitReportsConfigurations()
        {
            // Each loader clears its own list first, so calling this again, as
            // ImportReportsCommandEvent does, rebuilds the lists rather than appending to them.
            LoadEtalagePrintModels();
            LoadCodeBarrePrintModels();
            LoadTransactPrintModels();
            LoadPiecePrintModels();
            LoadPieceHtmlModels();
            LoadTransactHtmlModels();
            LoadChargModels();
        }
        
        /// <summary>
        /// Only for printer type 0, it refreshes the paired-device list and reselects the stored
        /// device by address. It stops early when there are no devices or no stored address.
        /// </summary>
        private void InitPrinterConfigurations()
        {
            if (PrinterSelectedIndex != 0) return;

            // Called explicitly because the PrinterSelectedIndex setter skips it when the index
            // did not change. This makes sure the panels are refreshed.
            PrinterTypeSelected();
            Devices.Clear();
            // Devices is cleared and refilled in place, so the bound list keeps the same instance.
            // RefreshBluetoothDevicesCommand runs this same method.
            _bluetooth.GetPairedDevices().ForEach(a => Devices.Add(a));
            if (!Devices.Any()) return;
            if (string.IsNullOrEmpty(BluetoothDeviceAddress)) return;
            // SingleOrDefault throws if two paired devices report the same address.
            SelectedBtDevice = Devices.SingleOrDefault(a =>
                a.Address ==BluetoothDeviceAddress);

            // With no paired device at the stored address, SelectedBtDevice is null and the stored
            // address stays, because the helper ignores null.
            if (SelectedBtDevice == null) return;
            // Finds the position by address in the same list, so it equals the index of the
            // selected device.
            SelectedBtDeviceIndex =
                Devices.IndexOf(Devices.FirstOrDefault(a => a.Address == SelectedBtDevice.Address));
        }
        
        /// <summary>
        /// Printer type 1 shows the network panel and 0 shows the Bluetooth list. Any other value
        /// hides both.
        /// </summary>
        private void PrinterTypeSelected()
        {
            // The setting is written before the checks, so both visibility flags come from the
            // value just stored.
            AppSettings.PrinterType = PrinterSelectedIndex;
            IsNetworkPanelVisible = AppSettings.PrinterType == (int)Constants.PrinterType.NetworkPrinter;
            IsListBluetoothDevicesPanelVisible = AppSettings.PrinterType == (int)Constants.PrinterType.BluetoothPrinter;
        }

        public bool IsNetworkPanelVisible
        {
            get => _isNetworkPanelVisible;
            set => SetProperty(ref _isNetworkPanelVisible, value);
        }

        public bool IsListBluetoothDevicesPanelVisible
        {
            get => _isListBluetoothDevicesPanelVisible;
            set => SetProperty(ref _isListBluetoothDevicesPanelVisible, value);
        }

        public ObservableCollection<Blue2thDevice> Devices =>
            _devices ?? (_devices = new ObservableCollection<Blue2thDevice>());

        public DelegateCommand PrintTestTextCommand =>
            _printTestTextCommand ?? (_printTestTextCommand = new DelegateCommand(PrintTestText));

        private void PrintTestText()
        {
            // Success shows nothing; only a failure raises a toast, placed at the bottom.
            var result = _printingService.SendFileToPrinter();
            if (!result.Success)
                _notifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted(), Constants.NotifType.NtProblem, Constants.ToastPos.Bottom);
        }

        public DelegateCommand RefreshBluetoothDevicesCommand =>
            _refreshBluetoothDevicesCommand ??
            (_refreshBluetoothDevicesCommand = new DelegateCommand(InitPrinterConfigurations));

        public DelegateCommand BrowseLogoCommand => 
            _browseLogoCommand ?? (_browseLogoCommand = new DelegateCommand(BrowseLogo));

        /// <summary>
        /// The error text is cleared before picking so an old message does not stay up.
        /// LogoFullPath is re-raised even on failure, so the preview reflects whatever file now
        /// exists.
        /// </summary>
        private async void BrowseLogo()
        {
            LogoErrorMsg = string.Empty;
            var errors = await LogoBrowsingAsync();
            // On success the text stays empty. On failure it holds the collected messages, for
            // example the NoSelection text after a cancelled picker.
            LogoErrorMsg = errors.Success ? string.Empty : errors.GetAllMessagesFormatted();
            RaisePropertyChanged(nameof(LogoFullPath));
        }
        
        public string LogoErrorMsg
        {
            get => _logoErrorMsg;
            set => SetProperty(ref _logoErrorMsg, value);
        }
        
        /// <summary>
        /// Returns null when no file helper is available.
        /// </summary>
        public string LogoFullPath => _fileHelper?.GetLocLogoFullPathname();

        /// <summary>
        /// Lets the user pick an image and copies it, overwriting, to the local logo path. Only
        /// files ending in .jpg are accepted, case-insensitively. A cancelled picker returns null
        /// and becomes a NoSelection error. Any exception becomes a generic error, so the method
        /// does not throw.
        /// </summary>
        private async Task<OperationResults> LogoBrowsingAsync()
        {
            // Success is assigned only on failure paths, so a successful copy returns this object
            // as constructed.
            OperationResults result = new OperationResults();
            try
            {
                var options = new PickOptions
                {
                    FileTypes = FilePickerFileType.Images,
                    PickerTitle = Constants.ChooseLogo
                };
                var res = await FilePicker.PickAsync(options);
                if (res != null)
                {
                    // The extension is checked on FileName, while the copy uses FullPath. The
                    // picker offers any image type, so other extensions end in the InvalidFormat
                    // branch.
                    if (res.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                    {
                        var cpRes = _fileHelper.CopyFile(res.FullPath,_fileHelper.GetLocLogoFullPathname(), true);
                        if (!cpRes.Success)
                        {
                            result.Success = false;
                            result.AddMessage(cpRes.GetAllMessagesFormatted());
                            return result;
                        }
                        // Raised right after a successful copy so the preview updates. BrowseLogo
                        // raises it once more after this method returns.
                        RaisePropertyChanged(nameof(LogoFullPath));
                    }
                    else
                    {
                        result.Success = false;
                        result.AddMessage(Constants.InvalidFormat);
                    }
                }
                else
                {
                    result.Success = false;
                    result.AddMessage(Constants.NoSelection);
                }
            }
            catch (Exception)
            {
                result.Success = false;
                // The exception detail is dropped. Only the CanceledOrWrong text reaches
                // LogoErrorMsg.
                result.AddMessage(Constants.CanceledOrWrong);
            }

            return result;
        }

        public DelegateCommand ImportLogoCommand =>
            _importLogoCommand ?? (_importLogoCommand = new DelegateCommand(ImportLogoCommandEvent));

        /// <summary>
        /// Imports the logo through the report service. Failures and exceptions are shown in a
        /// dialog. The finally block always hides the loading indicator.
        /// </summary>
        private async void ImportLogoCommandEvent()
        {
            try
            {
                _notifUserService.ShowLoading(Constants.Importing);
                // On failure, LogoFullPath is not raised again, so the preview keeps showing the
                // previous file.
                var res = await _printReports.ImportLogo();
                if (!res.Success)
                    await _notifUserService.DisplayDialogAsync(Constants.TitleImport,
                        res.GetAllMessagesFormatted());
                else
                {
                    RaisePropertyChanged(nameof(LogoFullPath));
                    _notifUserService.DisplayToast(Constants.TitleImport, Constants.LogoImported,
                        Constants.NotifType.NtNormal, Constants.ToastPos.Bottom);
                }
            }
            catch (Exception exc)
            {
                // The exception message is shown as it is, in a blocking dialog, before finally
                // hides the indicator.
                await _notifUserService.DisplayDialogAsync(Constants.TitleImport, exc.Message);
            }
            finally
            {
                _notifUserService.HideLoading();
            }
        }

        public DelegateCommand DeleteLogoCommand =>
            _deleteLogoCommand ?? (_deleteLogoCommand = new DelegateCommand(DeleteLogoCommandEvent));

        /// <summary>
        /// Deletes the local logo after confirmation. If no file exists it returns silently, with
        /// no message.
        /// </summary>
        private async void DeleteLogoCommandEvent()
        {
            if (!await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.DeleteSelectedItem)) return;
            var logoFullPath = _fileHelper.GetLocLogoFullPathname();
            // The confirmation comes before the existence check, so a user who confirms gets no
            // feedback when no logo file exists.
            if (!await _fileHelper.IsFileExist(logoFullPath)) return;
            // DeleteFile is synchronous. The preview refresh and the dialog follow whether or not
            // the deletion succeeded.
            var resDel = _fileHelper.DeleteFile(logoFullPath);
            RaisePropertyChanged(nameof(LogoFullPath));
            await _notifUserService.DisplayDialogAsync(Constants.TitleDelete,
                resDel.Success ? Constants.LogoDeleted : resDel.GetAllMessagesFormatted());
        }

        /// <summary>
        /// Each template list is created on first read and filled by its loader. The view binds to
        /// the same instance for the view model's lifetime.
        /// </summary>
        public ObservableCollection<PrintModel> EtalagePrintModels
        {
            get => _etalagePrintModels ?? (_etalagePrintModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> CodeBarrePrintModels
        {
            get => _codeBarrePrintModels ?? (_codeBarrePrintModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> TransactPrintModels
        {
            get => _transactPrintModels ?? (_transactPrintModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> PiecePrintModels
        {
            get => _piecePrintModels ?? (_piecePrintModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> PiecePrintHtmlModels
        {
            get => _piecePrintHtmlModels ?? (_piecePrintHtmlModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> TransactPrintHtmlModels
        {
            get => _transactPrintHtmlModels ?? (_transactPrintHtmlModels = new ObservableCollection<PrintModel>());
        }
        public ObservableCollection<PrintModel> ChrgsPrintModels
        {
            get => _chrgsPrintModels ?? (_chrgsPrintModels = new ObservableCollection<PrintModel>());
        }

        /// <summary>
        /// These three default ids write AppSettings without raising PropertyChanged, unlike
        /// DefaultPieceModelId and the ones after it.
        /// </summary>
        public string DefaultEtalageModelId
        {
            get => AppSettings.DefaultEtalageModelId;
            set => AppSettings.DefaultEtalageModelId = value;
        }
        public string DefaultCodeBarreModelId
        {
            get => AppSettings.DefaultCodeBarreModelId;
            set => AppSettings.DefaultCodeBarreModelId = value;
        }
        public string DefaultTransactModelId
        {
            get => AppSettings.DefaultTransactModelId;
            set => AppSettings.DefaultTransactModelId = value;
        }

        /// <summary>
        /// Both SelectedPrintModel and this property write DefaultEtalageModelId, so the one
        /// assigned last decides the stored id.
        /// </summary>
        public PrintModel SelectedEtalageModel
        {
            get => _selectedEtalageModel;
            set
            {
                SetProperty(ref _selectedEtalageModel, value);
                SelectedEtalagePrintModelChanged();
            }
        }

        public PrintModel SelectedTransactModel
        {
            get => _selectedTransactModel;
            set
            {
                SetProperty(ref _selectedTransactModel, value);
                SelectedTransactPrintModelChanged();
            }
        }

        /// <summary>
        /// The id is written only when it differs, which avoids a needless settings write while the
        /// lists are loading.
        /// </summary>
        private void SelectedTransactPrintModelChanged()
        {
            // The nested ifs act as one condition: a non-null selection whose id differs from the
            // stored transaction id.
            if (SelectedTransactModel != null)
                if (SelectedTransactModel.Id!=DefaultTransactModelId)
                    DefaultTransactModelId = SelectedTransactModel.Id;
        }

        private void SelectedEtalagePrintModelChanged()
        {
            if (SelectedEtalageModel != null)
            if (SelectedEtalageModel.Id!=DefaultEtalageModelId)
                DefaultEtalageModelId = SelectedEtalageModel.Id;
        }

        public int EtalageModelSelecedIndex
        {
            get => _etalageModelSelecedIndex;
            set => SetProperty(ref _etalageModelSelecedIndex, value);
        }

        public int TransactModelSelecedIndex
        {
            get => _transactModelSelecedIndex;
            set => SetProperty(ref _transactModelSelecedIndex, value);
        }

        public PrintModel SelectedCodeBarreModel
        {
            get => _selectedCodeBarreModel;
            set
            {
                SetProperty(ref _selectedCodeBarreModel, value);
                SelectedCodeBarrePrintModelChanged();
            }
        }
        /// <summary>
        /// Follows the same pattern for bar code templates: a null selection or an unchanged id
        /// writes nothing.
        /// </summary>
        private void SelectedCodeBarrePrintModelChanged()
        {
            if (SelectedCodeBarreModel != null)
                if (SelectedCodeBarreModel.Id!=DefaultCodeBarreModelId)
                    DefaultCodeBarreModelId = SelectedCodeBarreModel.Id;
        }

        public int CodeBarreModelSelecedIndex
        {
            get => _codeBarreModelSelecedIndex;
            set => SetProperty(ref _codeBarreModelSelecedIndex, value);
        }
        /// <summary>
        /// Unlike the etalage, bar code and transaction ids, these setters raise PropertyChanged
        /// after writing.
        /// </summary>
        public string DefaultPieceModelId
        {
            get => AppSettings.DefaultPieceModelId;
            set
            {
                AppSettings.DefaultPieceModelId = value;
                RaisePropertyChanged();
            }
        }
        public string DefaultPieceHtmlModelId
        {
            get => AppSettings.DefaultPieceHtmlModelId;
            set
            {
                AppSettings.DefaultPieceHtmlModelId = value;
                RaisePropertyChanged();
            }
        }
        public string DefaultTransactHtmlModelId
        {
            get => AppSettings.DefaultTransactHtmlModelId;
            set
            {
                AppSettings.DefaultTransactHtmlModelId = value;
                RaisePropertyChanged();
            }
        }
        public string DefaultChrgModelId
        {
            get => AppSettings.DefaultChrgModelId;
            set
            {
                AppSettings.DefaultChrgModelId = value;
                RaisePropertyChanged();
            }
        }

        public PrintModel SelectedPieceModel
        {
            get => _selectedPieceModel;
            set
            {
                SetProperty(ref _selectedPieceModel, value);
                SelectedPiecePrintModelChanged();
            }
        }

        public PrintModel SelectedPieceHtmlModel
        {
            get => _selectedPieceHtmlModel;
            set
            {
                SetProperty(ref _selectedPieceHtmlModel, value);
                SelectedPieceHtmlPrintModelChanged();
            }
        }

        public PrintModel SelectedTransactHtmlModel
        {
            get => _selectedTransactHtmlModel;
            set
            {
                SetProperty(ref _selectedTransactHtmlModel, value);
                SelectedTransactHtmlPrintModelChanged();
            }
        }

        public PrintModel SelectedChrgModel
        {
            get => _selectedChrgModel;
            set
            {
                SetProperty(ref _selectedChrgModel, value);
                SelectedChrgPrintModelChanged();
            }
        }

        /// <summary>
        /// A null selection or an equal id writes nothing, so reselecting the stored model during
        /// loading raises no extra notification.
        /// </summary>
        private void SelectedPiecePrintModelChanged()
        {
            if (SelectedPieceModel != null)
                if (SelectedPieceModel.Id!=DefaultPieceModelId)
                    DefaultPieceModelId = SelectedPieceModel.Id;
        }

        private void SelectedPieceHtmlPrintModelChanged()
        {
            if (SelectedPieceHtmlModel != null)
                if (SelectedPieceHtmlModel.Id!=DefaultPieceHtmlModelId)
                    DefaultPieceHtmlModelId = SelectedPieceHtmlModel.Id;
        }
        private void SelectedTransactHtmlPrintModelChanged()
        {
            if (SelectedTransactHtmlModel != null)
                if (SelectedTransactHtmlModel.Id!=DefaultTransactHtmlModelId)
                    DefaultTransactHtmlModelId = SelectedTransactHtmlModel.Id;
        }
        private void SelectedChrgPrintModelChanged()
        {
            if (SelectedChrgModel != null)
                if (SelectedChrgModel.Id!=DefaultChrgModelId)
                    DefaultChrgModelId = SelectedChrgModel.Id;
        }

        public int PieceModelSelecedIndex
        {
            get => _pieceModelSelecedIndex;
            set => SetProperty(ref _pieceModelSelecedIndex, value);
        }

        public int PieceHtmlModelSelecedIndex
        {
            get =>_pieceHtmlModelSelecedIndex;
            set => SetProperty(ref _pieceHtmlModelSelecedIndex, value);
        }

        public int TransactHtmlModelSelecedIndex
        {
            get => _transactHtmlModelSelecedIndex;
            set => SetProperty(ref _transactHtmlModelSelecedIndex, value);
        }

        public int ChargModelSelecedIndex
        {
            get => _chargModelSelecedIndex;
            set => SetProperty(ref _chargModelSelecedIndex, value);
        }
        
        /// <summary>
        /// Each Load*Models method lists templates whose Target is empty or matches its own print
        /// type. Untargeted templates therefore appear in every list. The list is ordered by
        /// Description, but the HTML lists are ordered by Id. The stored default is reselected only
        /// when its id is present.
        /// </summary>
        private void LoadPiecePrintModels()
        {
            PiecePrintModels.Clear();
            // Target is lower-cased with the current culture and then compared ordinally with the
            // constant. A template whose Target differs from the constant only by case therefore
            // matches only if the constant is lower case.
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptPiece)
                .OrderBy(a => a.Description)
                .ForEach(a=>PiecePrintModels.Add(a));

            // An empty stored id skips the lookup, so the picker keeps whatever selection and
            // index it already had.
            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultPieceModelId);
            if (!isNullDefaultModelId)
            {
                // SingleOrDefault throws if two templates share the stored id. Assigning the model
                // also re-stores the id, and that write is skipped because it is equal.
                SelectedPieceModel =
                    PiecePrintModels.SingleOrDefault(a => a.Id == DefaultPieceModelId);
                // A stored id that no longer matches any template sets SelectedPieceModel to null.
                // The stored id is kept, because the helper ignores null, and the index is left
                // unchanged.
                if (SelectedPieceModel == null) return;
                PieceModelSelecedIndex =
                    PiecePrintModels.IndexOf(PiecePrintModels.FirstOrDefault(a => a.Id == SelectedPieceModel.Id));
            }
        }

        private void LoadPieceHtmlModels()
        {
            PiecePrintHtmlModels.Clear();
            // Uses the HTML piece target constant. Untargeted templates also appear here, next to
            // the text-based piece list.
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptHtmlPiece)
                .OrderBy(a => a.Id)
                .ForEach(a=>PiecePrintHtmlModels.Add(a));

            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultPieceHtmlModelId);
            if (!isNullDefaultModelId)
            {
                // Same lookup as the other loaders. The stored id is reselected only when exactly
                // one template carries it.
                SelectedPieceHtmlModel =
                    PiecePrintHtmlModels.SingleOrDefault(a => a.Id == DefaultPieceHtmlModelId);
                if (SelectedPieceHtmlModel == null) return;
                PieceHtmlModelSelecedIndex =
                    PiecePrintHtmlModels.IndexOf(PiecePrintHtmlModels.FirstOrDefault(a => a.Id == SelectedPieceHtmlModel.Id));
            }
        }
        
        private void LoadTransactHtmlModels()
        {
            TransactPrintHtmlModels.Clear();
            // Filters on the HTML transaction target and keeps the id ordering used by the HTML
            // lists.
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptHtmlTransact)
                .OrderBy(a => a.Id)
                .ForEach(a=>TransactPrintHtmlModels.Add(a));

            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultTransactHtmlModelId);
            if (!isNullDefaultModelId)
            {
                SelectedTransactHtmlModel =
                    TransactPrintHtmlModels.SingleOrDefault(a => a.Id == DefaultTransactHtmlModelId);
                if (SelectedTransactHtmlModel == null) return;
                TransactHtmlModelSelecedIndex =
                    TransactPrintHtmlModels.IndexOf(TransactPrintHtmlModels.FirstOrDefault(a => a.Id == SelectedTransactHtmlModel.Id));
            }
        }

       
        /// <summary>
        /// Follows the LoadPiecePrintModels pattern with the charge target constant and
        /// DefaultChrgModelId.
        /// </summary>
        private void LoadChargModels()
        {
            ChrgsPrintModels.Clear();
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptChrg)
                .OrderBy(a => a.Description)
                .ForEach(a=>ChrgsPrintModels.Add(a));

            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultChrgModelId);
            if (!isNullDefaultModelId)
            {
                SelectedChrgModel =
                    ChrgsPrintModels.SingleOrDefault(a => a.Id == DefaultChrgModelId);
                if (SelectedChrgModel == null) return;
                ChargModelSelecedIndex =
                    ChrgsPrintModels.IndexOf(ChrgsPrintModels.FirstOrDefault(a => a.Id == SelectedChrgModel.Id));
            }
        }

        /// <summary>
        /// Assigns SelectedEtalageModel but not SelectedPrintModel, so only the first of the two
        /// etalage selections is restored here.
        /// </summary>
        private void LoadEtalagePrintModels()
        {
            EtalagePrintModels.Clear();
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) || 
                         a.Target.ToLower() == Constants.PrintTypeRptEtalage)
                .OrderBy(a => a.Description)
                .ForEach(a=>EtalagePrintModels.Add(a));

            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultEtalageModelId);
            if (!isNullDefaultModelId)
            {
                SelectedEtalageModel =
                    EtalagePrintModels.SingleOrDefault(a => a.Id == DefaultEtalageModelId);
                if (SelectedEtalageModel == null) return;
                EtalageModelSelecedIndex =
                    EtalagePrintModels.IndexOf(EtalagePrintModels.FirstOrDefault(a => a.Id == SelectedEtalageModel.Id));
            }
        }

        /// <summary>
        /// Follows the pattern of the other loaders for transaction templates, sorted by
        /// Description.
        /// </summary>
        private void LoadTransactPrintModels()
        {
            TransactPrintModels.Clear();
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptTransact)
                .OrderBy(a => a.Description)
                .ForEach(a=>TransactPrintModels.Add(a));

            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultTransactModelId);
            if (!isNullDefaultModelId)
            {
                SelectedTransactModel =
                    TransactPrintModels.SingleOrDefault(a => a.Id == DefaultTransactModelId);
                if (SelectedTransactModel == null) return;
                TransactModelSelecedIndex =
                    TransactPrintModels.IndexOf(TransactPrintModels.FirstOrDefault(a => a.Id == SelectedTransactModel.Id));
            }
        }
        /// <summary>
        /// Loads the bar code templates by the same pattern and restores DefaultCodeBarreModelId
        /// when it is present.
        /// </summary>
        private void LoadCodeBarrePrintModels()
        {
            CodeBarrePrintModels.Clear();
            _printReports.GetModels(
                    a => string.IsNullOrEmpty(a.Target) ||
                         a.Target.ToLower() == Constants.PrintTypeRptCodeBarre)
                .OrderBy(a => a.Description)
                .ForEach(a=>CodeBarrePrintModels.Add(a));
            var isNullDefaultModelId = string.IsNullOrEmpty(DefaultCodeBarreModelId);
            if (!isNullDefaultModelId)
            {
                SelectedCodeBarreModel =
                    CodeBarrePrintModels.SingleOrDefault(a => a.Id == DefaultCodeBarreModelId);
                if (SelectedCodeBarreModel == null) return;
                CodeBarreModelSelecedIndex =
                    CodeBarrePrintModels.IndexOf(CodeBarrePrintModels.FirstOrDefault(a => a.Id == SelectedCodeBarreModel.Id));
            }
        }

        /// <summary>
        /// All settings are saved in one go when the page is destroyed. Changes made through the
        /// properties above are kept only in AppSettings until this runs.
        /// </summary>
        public override void Destroy()
        {
            // Saves through the injected settings service rather than through the AppSettings
            // property that the bindings use.
            _appSettings.SaveAllSettings();
        }
        
        /// <summary>
        /// Calls SetTheme without arguments. The new DefaultTheme has already been written when
        /// this is reached.
        /// </summary>
        private void SetThemeOfApp() => _theTheme.SetTheme();
        
        /// <summary>
        /// Completes the Dropbox sign-in that _PrepareLogin started. The redirect URL is handed to
        /// the same PKCE flow instance that built the authorize URL, so _pkce must stay the one
        /// created with this view model. The OAuth2 state saved in preferences is passed along and
        /// falls back to an empty string when none is stored.
        /// </summary>
        public async Task ProcessCodeFlowAsync(string url)
        {
            // An empty string is used when no state is stored, and it is passed on to the PKCE
            // flow as is.
            var savedState=_prefsService.GetString(Constants.OAuth2State, "");
            // new Uri(url) throws for a string that is not an absolute URI, before any token is
            // written. The redirect address is passed as text.
            var response = await _pkce.ProcessCodeFlowAsync(new Uri(url), _appSettings.DbxAppKey,
                Constants.RedirectUri.ToString(), savedState);
            // Both tokens are written to the injected settings service and re-raised, so the
            // account's log-out button shows at once.
            _appSettings.DbxAccessToken = response.AccessToken;
            _appSettings.DbxRefreshToken = response.RefreshToken;
            // Raised by name because the tokens were written through the injected service, not
            // through the property setters.
            RaisePropertyChanged(nameof(DbxAccessToken));
            RaisePropertyChanged(nameof(DbxRefreshToken));
        }

        public DelegateCommand ImportReportsCommand =>
            _importReportsCommand ?? (_importReportsCommand = new DelegateCommand(ImportReportsCommandEvent));

        /// <summary>
        /// The order matters. The custom reports are imported first, then the report service is
        /// re-initialised with true, and only after that are the model lists reloaded so the
        /// pickers show the new templates. Any failing step stops the sequence with a dialog.
        /// </summary>
        private async void ImportReportsCommandEvent()
        {
            try
            {
                // A single indicator covers both awaited steps and is hidden in finally on every
                // path, including early returns.
                _notifUserService.ShowLoading(Constants.Importing);
                var res = await _printReports.ImportReportsPerso();
                if (!res.Success) 
                {
                    await _notifUserService.DisplayDialogAsync(Constants.TitleImport, res.GetAllMessagesFormatted());
                    return;
                }
                // Runs only after the custom import succeeded. A failure here returns before the
                // lists are reloaded, so the pickers keep the old templates.
                res = await _printReports.Init(true);
                if (!res.Success) 
                {
                    await _notifUserService.DisplayDialogAsync(Constants.TitleImport, res.GetAllMessagesFormatted());
                    return;
                }
                // Reloading also reselects the stored default ids, so a default still present in
                // the new set stays selected.
                InitReportsConfigurations();
                // The success toast appears only after both service steps and the list reload have
                // completed.
                _notifUserService.DisplayToast(Constants.TitleImport, Constants.ReprostPersoImported, Constants.NotifType.NtNormal, Constants.ToastPos.Bottom);
            }
            catch (Exception exc)
            {
                await _notifUserService.DisplayDialogAsync(Constants.TitleImport, exc.Message);
            }
            finally
            {
                _notifUserService.HideLoading();
            }
        }
    }
}
