using System.Linq;
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.ViewModels;
using Xunit;

namespace Qualatra.Tests.App
{
    /// <summary>Stands behind the licence check in tests only: every context is open.</summary>
    public class OpenLicence : ILicenseManager
    {
        public Task<bool> IsLicValid() => Task.FromResult(true);
        public Task<OperationResultsWithData> Validate() => Task.FromResult(new OperationResultsWithData());
        public LicInfos LicenseSummary() => new LicInfos();
        public Task<OperationResults> CanAccess(Constants.Context ctxt) => Task.FromResult(new OperationResults());
    }

    static class Ui
    {
        public static T Vm<T>(this AppRun run) => Assert.IsType<T>(run.Page.BindingContext);

        /// <summary>Taps the dashboard tile of a page and returns that page's view model.</summary>
        public static T Open<T>(this AppRun run, string page)
        {
            run.Tap(run.Vm<DashboardPageViewModel>().HomePageItems.First(t => (string)t.CommandParameter == page).Command, page);
            return run.Vm<T>();
        }

        /// <summary>The back button, as Prism handles it on a device: back through the page's navigation service.</summary>
        public static void Back(this AppRun run) => run.Run(() => ((Prism.Navigation.INavigationService)typeof(Qualatra.Infrastructure.ViewModels.NavigationViewModel)
            .GetField("NavigationService", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(run.Page.BindingContext)).GoBackAsync());
    }
}
