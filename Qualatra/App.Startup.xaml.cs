using Prism.Ioc;
using Prism.DryIoc;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Core.Interfaces;
using Rebex;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;
using Qualatra.Core.Extensions;
using Prism;

namespace Qualatra
{
    /// <summary>
    /// App's Starting point
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        #region Initialization

        /// <summary>
        /// Start-up work run by OnInitialized (App.xaml.cs) before the first navigation
        /// </summary>
        private async Task InitializeAsync()
        {
            Rebex.Licensing.Key = "YOUR_REBEX_LICENSE_KEY";

            // Navigation to the dashboard runs after this returns, even when database setup failed
            // or threw, because errors here are only shown to the user.
            await InitDatabaseAsync();
        }

        private async Task InitDatabaseAsync()
        {
            var db = Container.Resolve<IDatabaseManager>();
            var notifUserService = Container.Resolve<INotifUserService>();
            
            try
            {
                //redefine Db if necessary and access database       
                OperationResults init_db = db?.InitDatabase();
                
                // A null result, from a null manager, counts as success and lets startup go on.
                if (init_db != null && !init_db.Success)
                {
                    await notifUserService.DisplayDialogAsync(
                        Constants.AppNameTitle, 
                        init_db.GetAllMessagesFormatted()
                        );
                    // Stops before the device identifier is stored, so a failed database setup
                    // leaves the identifier unset until a later successful start.
                    return;
                }

                // Settings, sort choices and the cached lookup/promotion lists are read once the
                // database is open.
                Container.Resolve<Core.IAppSettings>().LoadAllSettings();
                SortHelper.Init(Container.Resolve<Core.Services.IPrefsService>());
                AuxHelpers.InitAux(Container.Resolve<Core.Services.Data.IDataService>());
                PromoHlpr.Init(Container.Resolve<Core.Services.Data.IDataService>());

                //Uuid management
                if (!((await SecureStorage.GetAsync(Constants.uuid)).HasValue()))
                {
                    // Written only when no identifier exists yet, so it stays the same across
                    // launches once set.
                    await SecureStorage.SetAsync(Constants.uuid, CSharpVitamins.ShortGuid.NewGuid().Value);
                }
            }
            catch (System.Exception ex)
            {
                //information message's sent
                await notifUserService.DisplayDialogAsync(
                    Constants.AppNameTitle,
                    ex.Message
                    );
            } 
        }

        #endregion


        #region methods

        /// <summary>
        /// Used to set dynamically theme of the application
        /// </summary>
        private void SetTheme()
        {
            // get dark themes from db
            var t = Container.Resolve<ITheTheme>();
            t.SetTheme();
        }

        #endregion

    }
}
