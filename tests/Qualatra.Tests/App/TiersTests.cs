/*
 * Exercises the customer screens: list search, edit validation, creation behind the licence check,
 * balance computation and the map. WithTiers seeds two customers, and only the first has
 * coordinates and a phone number. Tests reach each screen from its dashboard tile. Search drives
 * the list's search bar by setting keywords and tapping return, and Said captures what the app
 * prints to the console while an action runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Controls;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class TiersTests
    {
        /// <summary>
        /// Both customers share a type and tariff; only the first has coordinates and a phone
        /// number, and the second is already sent.
        /// </summary>
        internal static AppRun WithTiers(out Tiers a, out Tiers b)
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            a = new Tiers { Code = "C100", Nom = "Dupont Alimentation", Type = 2, TarifId = 1, Tel = "0550123456", Latitude = "36.75", Longitude = "3.05" };
            b = new Tiers { Code = "C200", Nom = "Martin Frères", Type = 2, TarifId = 1, IsSent = true };
            db.Add(a); db.Add(b);
            return run;
        }

        static TiersListingPageViewModel OpenList(AppRun run)
        {
            var tile = ((DashboardPageViewModel)run.Page.BindingContext).HomePageItems.First(t => t.CommandParameter == Pages.TiersListingPage);
            run.Tap(tile.Command, tile.CommandParameter);
            // Both the page and the view model types are asserted, so a wrong screen fails here
            // with its type.
            return Assert.IsType<TiersListingPageViewModel>(Assert.IsType<TiersListingPage>(run.Page).BindingContext);
        }

        static void Search(AppRun run, string keyword)
        {
            // Takes the first SearchBarView anywhere in the page's tree.
            var bar = run.Page.LogicalChildren.OfType<Element>().SelectMany(Descendants).OfType<SearchBarView>().First();
            // Setting the keywords through Run lets the app handle the change before return is
            // tapped.
            run.Run(() => bar.Keywords = keyword);
            run.Tap(bar.ReturnCommand);
        }

        /// <summary>What the app printed (toasts, alerts, the dialer) while the action ran.</summary>
        internal static string Said(Action action)
        {
            var output = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            // The console is restored even if the action throws, so later output is not captured
            // here.
            try { action(); } finally { Console.SetOut(output); }
            return sw.ToString();
        }

        /// <summary>
        /// Yields e and everything under it in the logical tree, without filtering by type.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        [Fact]
        public void ListSearchFindsByNameAndByCode()
        {
            var run = WithTiers(out _, out _);
            var vm = OpenList(run);
            Assert.Equal(2, vm.Items.Count);
            // A lower-case keyword still finds the first customer by name.
            Search(run, "dupont");
            Assert.Equal("C100", Assert.Single(vm.Items).Code);
            // With names left out of the search, the same keyword finds nothing, while a code
            // still matches.
            run.Resolve<Qualatra.Core.IAppSettings>().IsSearchByNomTiersIncluded = false;
            Search(run, "dupont");
            Assert.Empty(vm.Items);
            Search(run, "C200");
            Assert.Equal("Martin Frères", Assert.Single(vm.Items).Nom);
            // With this setting off, the edit command opens the display page directly, as the
            // TiersShowPage check shows.
            run.Resolve<Qualatra.Core.IAppSettings>().AlwaysAskEntityReadOnly = false;
            run.Press(vm.EditItemCommand, vm.Items[0]);
            Assert.Equal("Martin Frères", ((ShowEntityViewModel<Tiers>)Assert.IsType<TiersShowPage>(run.Page).BindingContext).CurrentEntity.Nom);
        }

        [Fact]
        public void EditChangesTheListAndAnInvalidEditIsRefused()
        {
            var run = WithTiers(out var a, out _);
            var list = OpenList(run);
            run.Press(list.EditItemCommand, list.Items.First(t => t.Id == a.Id));
            var edit = Assert.IsType<TiersEditPageViewModel>(Assert.IsType<TiersEditPage>(run.Page).BindingContext);
            run.Run(() => edit.CurrentEntity.Nom = "");
            // An empty name is refused: the message is printed and the editor stays open.
            Assert.Contains(Constants.EmptyName, Said(() => run.Press(edit.OnOkCommand)));
            Assert.IsType<TiersEditPage>(run.Page);

            run.Run(() => edit.CurrentEntity.Nom = "Dupont & Fils");
            // A valid name saves, returns to the list, and the list shows the change.
            run.Press(edit.OnOkCommand);
            Assert.IsType<TiersListingPage>(run.Page);
            Assert.Contains(list.Items, t => t.Nom == "Dupont & Fils");
        }

        [Fact]
        public void CreationIsRefusedWithoutLicenceAndOpensTheEditorBehindIt()
        {
            var run = WithTiers(out _, out _);
            // The add right is granted, so only the licence can stop the creation.
            run.Resolve<Qualatra.Core.Services.IPrefsService>().SetBool(Constants.PermAllowAddNewTiers, true);
            run.Press(OpenList(run).AddNewTiersCommand);
            // Before the double is registered, the command leaves the list in place.
            Assert.IsType<TiersListingPage>(run.Page);
            // Going back to the dashboard lets OpenList find its tile again.
            run.Run(() => run.Page.Navigation.PopAsync());

            ((IContainerRegistry)run.App.Container).RegisterInstance<ILicenseManager>(new OpenLicence());
            run.Press(OpenList(run).AddNewTiersCommand);
            var types = Assert.IsType<PopTypeTiersOptionsPageViewModel>(run.Page.BindingContext);
            // The position the editor is expected to pin; it is cleared in the finally block so
            // other tests never see it.
            Environment.SetEnvironmentVariable("QUALATRA_GPS", "36.7,3.1");
            try { run.Run(() => types.SelectedTypeTiers = types.TypeTiers.First(t => t.Id == 2)); }
            finally { Environment.SetEnvironmentVariable("QUALATRA_GPS", null); }
            var edit = Assert.IsType<TiersEditPageViewModel>(Assert.IsType<TiersEditPage>(run.Page).BindingContext);
            Assert.Equal(2, edit.CurrentEntity.Type);
            // The single pin sits at the latitude given in QUALATRA_GPS.
            Assert.Equal(36.7, Assert.Single(edit.TiersMap.Pins).Position.Latitude);
        }

        [Fact]
        public void BalancesMatchDocumentsAndPayments()
        {
            var run = WithTiers(out var a, out _);
            var db = run.Resolve<IDataService>();
            var liv = new PieceType { Id = (int)Constants.EnumPieceType.Livraison };
            db.Add(liv);
            // Customer: a delivery of net 1000 with 400 paid, then a 150 collection; the test
            // expects 1000 − 400 − 150 = 450.
            db.Add(new Piece { Type = liv, Tiers = a, Net = 1000, Versement = 400 });
            db.Add(new Transact { Tiers = a, Type = (int)Constants.TransactType.Enc, Montant = 150 });
            var frns = new Tiers { Code = "F1", Nom = "Grossiste", Type = 1 };
            var rec = new PieceType { Id = (int)Constants.EnumPieceType.Reception };
            db.Add(frns); db.Add(rec);
            // Supplier: a reception of net 1000 with 400 paid, then a 100 payment out; the test
            // expects the remaining 500 with a minus sign, −500.
            db.Add(new Piece { Type = rec, Tiers = frns, Net = 1000, Versement = 400 });
            db.Add(new Transact { Tiers = frns, Type = (int)Constants.TransactType.Dec, Montant = 100 });
            // Recomputes balances over all documents, passing SrcPieceAll as the command
            // parameter.
            run.Press(OpenList(run).CalcSituationCommand, Constants.SrcPieceAll);
            Assert.Equal(450, db.GetById<Tiers>(a.Id).Solde);
            Assert.Equal(-500, db.GetById<Tiers>(frns.Id).Solde);
        }

        [Fact]
        public void MapShowsPositionedCustomersAndCallsOne()
        {
            var run = WithTiers(out var a, out _);
            var tile = ((DashboardPageViewModel)run.Page.BindingContext).HomePageItems.First(t => t.CommandParameter == Pages.TiersMapPage);
            run.Tap(tile.Command, tile.CommandParameter);
            var vm = Assert.IsType<TiersMapPageViewModel>(Assert.IsType<TiersMapPage>(run.Page).BindingContext);
            // Only the first customer has coordinates, so there is exactly one pin, tagged with
            // its id.
            var pin = Assert.Single(vm.TiersMap.Pins);
            Assert.Equal(a.Id, pin.Tag);
            // Simulates a tap on the pin, which must select that customer.
            run.Run(() => vm.TiersMap.SendPinClicked(pin));
            Assert.Equal(a.Id, vm.TappedTiers.Id);
            // The call goes to the selected customer's number, and the app prints it on the
            // console.
            Assert.Contains("[phone] call 0550123456", Said(() => run.Press(vm.MakePhoneCallCommand)));
        }

        /// <summary>
        /// Only IsLicValid answers true here; Validate and CanAccess return results with no fields
        /// set, and LicenseSummary returns null.
        /// </summary>
        sealed class OpenLicence : ILicenseManager
        {
            public Task<bool> IsLicValid() => Task.FromResult(true);
            public Task<OperationResultsWithData> Validate() => Task.FromResult(new OperationResultsWithData());
            public LicInfos LicenseSummary() => null;
            public Task<OperationResults> CanAccess(Constants.Context ctxt) => Task.FromResult(new OperationResults());
        }
    }
}
