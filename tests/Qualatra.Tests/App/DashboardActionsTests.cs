/*
 * Exercises the dashboard's customer code bar and its actions menu through AppRun. A code typed
 * into the bar's entry or scanned through its button either reports an unknown code, opens the
 * payment editor for the one matching customer, or opens a finder when two customers share the
 * code. The second test opens the actions popup and checks that the website command works only
 * once a site is set, counting launches in captured console output. The "app" collection makes
 * xUnit run these tests one at a time with the other app tests.
 */
using System;
using System.IO;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class DashboardActionsTests
    {
        /// <summary>
        /// Finds the code bar by position: it must be the second child of the dashboard's content
        /// grid and hold exactly one control of type T, or Single throws, so reordering that layout
        /// breaks every test here.
        /// </summary>
        static T CodeBar<T>(AppRun run) =>
            ((Grid)((Grid)((DashboardPage)run.Page).Content).Children[1]).Children.OfType<T>().Single();

        static void EnterCode(AppRun run, string code)
        {
            var entry = CodeBar<Entry>(run);
            // The text is set through run.Run first, then the entry's ReturnCommand fires, as the
            // keyboard's return key would on a device.
            run.Run(() => entry.Text = code);
            run.Tap(entry.ReturnCommand);
        }

        static TransactionEditPageViewModel PaymentPage(AppRun run) =>
            Assert.IsType<TransactionEditPageViewModel>(Assert.IsType<TransactionEditPage>(run.Page).BindingContext);

        [Fact]
        public void CodeOrScanStartsAPaymentForTheCustomerAndAnUnknownCodeIsReported()
        {
            var run = TiersTests.WithTiers(out var a, out var b);
            // ZZ9 matches no customer, so the not-found message must be spoken and the dashboard
            // must stay current.
            Assert.Contains(Constants.TiersNotFound, TiersTests.Said(() => EnterCode(run, "ZZ9")));
            Assert.IsType<DashboardPage>(run.Page);

            EnterCode(run, "C100");
            // With the actions page on, a known code first opens the action chooser, and picking
            // the Transact action opens the payment editor for customer a.
            var chooser = Assert.IsType<DefaultCreationPageViewModel>(run.Page.BindingContext);
            run.Run(() => chooser.SelecteDefaultAction = chooser.DefaultActions.First(x => x.Id == (int)Constants.DefaultAction.Transact));
            Assert.Equal(a.Id, PaymentPage(run).CurrentEntity.Tiers.Id);
            while (!(run.Page is DashboardPage)) run.Run(() => run.Page.Navigation.PopAsync());

            var settings = run.Resolve<IAppSettings>();
            // With the chooser off and Transact as the default action, a scanned code goes
            // straight to the payment editor, here for customer b under C200.
            settings.DisplayActionsPage = false;
            settings.DefaultAction = (int)Constants.DefaultAction.Transact;
            run.Scan(CodeBar<Button>(run).Command, "C200");
            Assert.Equal(b.Id, PaymentPage(run).CurrentEntity.Tiers.Id);
            while (!(run.Page is DashboardPage)) run.Run(() => run.Page.Navigation.PopAsync());

            var db = run.Resolve<Qualatra.Core.Services.Data.IDataService>();
            // A second customer with the same code C100 makes the code ambiguous, so the finder
            // opens listing both instead of the editor.
            var twin = new Qualatra.Core.Entities.Tiers { Code = "C100", Nom = "Dupont Bis", Type = 2, TarifId = 1 };
            db.Add(twin);
            EnterCode(run, "C100");
            var finder = Assert.IsType<TiersFinderPageViewModel>(Assert.IsType<TiersFinderPage>(run.Page).BindingContext);
            Assert.Equal(2, finder.Items.Count);
            var bar = (Qualatra.Controls.SearchBarView)((Grid)((TiersFinderPage)run.Page).Content).Children[0];
            // The keyword "bis" must leave only the twin, and selecting it opens the editor on
            // that customer rather than the first C100.
            run.Run(() => bar.Keywords = "bis");
            run.Tap(bar.ReturnCommand);
            Assert.Single(finder.Items);
            run.Press(finder.SelectEntityCommand, finder.Items.Single(t => t.Id == twin.Id));
            Assert.Equal(twin.Id, PaymentPage(run).CurrentEntity.Tiers.Id);
        }

        [Fact]
        public void TheMenuChoosesAnActionAndTheSiteIsOfferedOnceSet()
        {
            var run = new AppRun();
            var settings = run.Resolve<IAppSettings>();
            var log = new StringWriter();
            // Console output is captured so that the site launches can be counted at the end of
            // the test.
            Console.SetOut(TextWriter.Synchronized(log));
            var dash = run.Vm<DashboardPageViewModel>();
            run.Press(dash.ActionsCommand);
            Assert.IsType<DefaultCreationPageViewModel>(run.Page.BindingContext);
            // The actions menu is a popup, so it is closed through the popup navigation stack and
            // not through the page navigation.
            run.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

            // The company site: offered on the dashboard and the about page only once the settings hold it.
            Assert.ThrowsAny<Xunit.Sdk.XunitException>(() => run.Press(dash.GoToWebSiteCommand));
            // Once the site is set, both the dashboard and the about page must launch it with this
            // address.
            run.Run(() => settings.SiteWeb = "http://127.0.0.1/site");
            run.Press(dash.GoToWebSiteCommand, settings.SiteWeb);
            run.Press(dash.NavigateCommand, Pages.AboutPage);
            run.Press(run.Vm<AboutPageViewModel>().GoToWebSiteCommand, settings.SiteWeb);
            // Splitting on the launch line gives one more piece than occurrences. Two launches
            // here prove that the refused press before the site was set launched nothing.
            Assert.Equal(2, log.ToString().Split("[launch] http://127.0.0.1/site").Length - 1);
        }
    }
}
