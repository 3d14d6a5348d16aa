/*
 * Bundle of the shared services that a page or view model uses: navigation, user notifications,
 * events, users, settings, preferences, reports and printing, licensing, synchronisation,
 * permissions, connectivity, the database, files, data, Dropbox and sharing. A consumer that
 * depends on one IDependencyAg needs a single constructor argument instead of about twenty.
 */
using Qualatra.Core;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Prism.Events;
using Prism.Navigation;

namespace Qualatra.Infrastructure.Interfaces
{
    public interface IDependencyAg
    {
        INavigationService NavigationService { get; }
        INotifUserService NotifUserService { get; }
        IEventAggregator EventAggregator { get; }
        IUserManagerService UserManager { get; }
        IAppSettings AppSettings { get; }
        IPrefsService PrefsService { get; }
        IPrintReports PrintReports { get; }
        IApiService ApiService { get; }
        ILicenseManager LicenseManager { get; }
        ISynchService SynchService { get; }
        /// <summary>
        /// There are two permission services: one built on the Plugin.Permissions abstraction, and
        /// one built on Xamarin.Essentials permission types.
        /// </summary>
        IPermissionService PermissionService { get; }
        IPermissionServiceEx PermissionServiceEx { get; }
        IConnectivityService ConnectivityService { get; }
        IDatabaseManager DatabaseManager { get; }
        IFtpService FtpService { get; }
        IFileHelper FileHelper { get; }
        IDataService DataService { get; }
        IPrintingService PrintingService { get; }
        ISyncherService SyncherService { get; }
        IDropBoxService DropBoxService { get; }
        IShareService ShareService { get; }
    }
}
