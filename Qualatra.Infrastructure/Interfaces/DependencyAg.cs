/*
 * Takes twenty-one service references through the constructor, keeps each one in a read-only
 * field, and exposes each one unchanged through a matching get-only property. Data moves only one
 * way: the constructor writes each field once, and afterwards the properties only read those
 * fields. No call order matters beyond construction. Nothing reassigns the fields, so the services
 * seen through one instance stay the same for its whole lifetime.
 */
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Prism.Events;
using Prism.Navigation;

namespace Qualatra.Infrastructure.Interfaces
{
    /// <summary>
    /// Bundles the app's shared services into one object so a consumer can take them all through a
    /// single injected parameter instead of many.
    /// </summary>
    public class DependencyAg : IDependencyAg
    {
        /// <summary>
        /// Every field is readonly, so it can be assigned only in the constructor; no method here
        /// can swap a service later.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly INotifUserService _notifUserService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserManagerService _userManager;
        private readonly IAppSettings _appSettings;
        private readonly IPrefsService _prefsService;
        private readonly IPrintReports _printReports;
        private readonly IApiService _apiService;
        private readonly ILicenseManager _licenseManager;
        private readonly ISynchService _syncService;
        /// <summary>
        /// This field and _permissionServiceEx hold separate references of different interfaces,
        /// and nothing here links or compares them.
        /// </summary>
        private readonly IPermissionService _permissionService;
        private readonly IPermissionServiceEx _permissionServiceEx;
        private readonly IConnectivityService _connectivityService;
        private readonly IDatabaseManager _databaseManager;
        private readonly IFtpService _ftpService;
        private readonly IFileHelper _fileHelper;
        private readonly IDataService _dataService;
        private readonly IPrintingService _printingService;
        /// <summary>
        /// This field is a separate reference from _syncService, and its interface is
        /// ISyncherService rather than ISynchService.
        /// </summary>
        private readonly ISyncherService _syncherService;
        private readonly IDropBoxService _dropBoxService;
        private readonly IShareService _shareService;

        /// <summary>
        /// The container resolves each parameter by type, so parameter order need not match field
        /// or property order. The references are stored without null checks.
        /// </summary>
        public DependencyAg(INavigationService navigationService, INotifUserService notifUserService, IEventAggregator eventAggregator, IUserManagerService userManager, ISynchService synchService, IPermissionService permissionService, IAppSettings appSettings, IPrefsService prefsService, IPrintReports printReports, IConnectivityService connectivityService, IDatabaseManager databaseManager, IApiService apiService, IFtpService ftpService, IFileHelper fileHelper, IDataService dataService, IPrintingService printingService, ILicenseManager licenseManager, ISyncherService syncherService, IDropBoxService dropBoxService, IPermissionServiceEx permissionServiceEx, IShareService shareService)
        {
            // Assignments follow the field declaration order, not the parameter order. Each one
            // stands alone, so reordering these lines changes nothing.
            _navigationService = navigationService;
            _notifUserService = notifUserService;
            _eventAggregator = eventAggregator;
            _userManager = userManager;
            _appSettings = appSettings;
            _prefsService = prefsService;
            _printReports = printReports;
            _apiService = apiService;
            _licenseManager = licenseManager;
            // The parameter is named synchService but the field is _syncService. It stays distinct
            // from _syncherService, which has a different interface.
            _syncService = synchService;
            _permissionService = permissionService;
            _permissionServiceEx = permissionServiceEx;
            _connectivityService = connectivityService;
            _databaseManager = databaseManager;
            _ftpService = ftpService;
            _fileHelper = fileHelper;
            _dataService = dataService;
            _printingService = printingService;
            _syncherService = syncherService;
            _dropBoxService = dropBoxService;
            // After this line every field holds exactly what the caller passed. A null argument is
            // kept as is and only fails when a consumer reads the matching property and calls into
            // it.
            _shareService = shareService;
        }

        /// <summary>
        /// Each property returns the same instance given to the constructor, so every consumer of
        /// this object shares those services.
        /// </summary>
        public INavigationService NavigationService => _navigationService;

        /// <summary>
        /// Each property below is expression-bodied with no setter, so a consumer can read a
        /// service but cannot replace it through this object.
        /// </summary>
        public INotifUserService NotifUserService => _notifUserService;

        public IEventAggregator EventAggregator => _eventAggregator;

        public IUserManagerService UserManager => _userManager;

        public IAppSettings AppSettings => _appSettings;

        public IPrefsService PrefsService => _prefsService;

        public IPrintReports PrintReports => _printReports;

        public IApiService ApiService => _apiService;

        public ILicenseManager LicenseManager => _licenseManager;

        /// <summary>
        /// This property is spelled SynchService while its backing field is _syncService. A rename
        /// must keep this property pointing at that field and not at _syncherService.
        /// </summary>
        public ISynchService SynchService => _syncService;

        public IPermissionService PermissionService => _permissionService;

        /// <summary>
        /// This property returns its own field rather than a cast of PermissionService, so the two
        /// properties may give different objects.
        /// </summary>
        public IPermissionServiceEx PermissionServiceEx => _permissionServiceEx;

        public IConnectivityService ConnectivityService => _connectivityService;

        public IDatabaseManager DatabaseManager => _databaseManager;

        public IFtpService FtpService => _ftpService;

        public IFileHelper FileHelper => _fileHelper;

        public IDataService DataService => _dataService;

        public IPrintingService PrintingService => _printingService;

        /// <summary>
        /// This property and SynchService read separate fields, so reading one never yields the
        /// other's instance.
        /// </summary>
        public ISyncherService SyncherService => _syncherService;

        public IDropBoxService DropBoxService => _dropBoxService;

        /// <summary>
        /// Reading any of these properties has no side effect, and repeated reads return the
        /// identical reference.
        /// </summary>
        public IShareService ShareService => _shareService;
    }
}
