/*
 * Starts the app, expects the dashboard with twelve tiles, and taps each tile that carries a page
 * name to check that a page of that exact type name opens with a binding context before going
 * back.
 */
using System.Linq;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void StartReachesTheDashboardAndEachTileOpensItsPage()
        {
            var run = new AppRun();
            var dashboard = Assert.IsType<DashboardPage>(run.Page);
            var vm = Assert.IsType<DashboardPageViewModel>(dashboard.BindingContext);
            Assert.Equal(12, vm.HomePageItems.Count);

            var failed = new System.Collections.Generic.List<string>();
            foreach (var tile in vm.HomePageItems.Where(t => t.CommandParameter != null))
            {
                run.Tap(tile.Command, tile.CommandParameter);
                // A tile that leaves the dashboard in place is recorded and the loop continues, so
                // all such tiles are reported together at the end.
                if (run.Page.GetType().Name != tile.CommandParameter || run.Page.BindingContext == null)
                    failed.Add(tile.CommandParameter);
                else
                    run.Run(() => run.Page.Navigation.PopAsync());
                Assert.IsType<DashboardPage>(run.Page);
            }
            Assert.Empty(failed);
        }
    }
}
