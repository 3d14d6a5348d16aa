/*
 * Drives the settings and admin screens through the running app and checks what is kept. Small
 * helpers walk a page's logical tree to find entries by placeholder, pickers by title and switches
 * by the label before them. They set values directly or tap commands through AppRun, so the app
 * reacts as it would to a user. The main test logs in as admin, changes the password and settings,
 * and restarts over the same data folder. It then checks the values as a seller and again as
 * admin, while the second test checks the rules for a password change.
 */
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Host;
using Qualatra.Infrastructure.Views;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel; these share Application.Current, the
    /// console writer and environment variables, all of which are process-wide.
    /// </summary>
    [Collection("app")]
    public class SettingsTests
    {
        /// <summary>
        /// Walks the logical tree depth first, each element before its children, and yields every
        /// element of type T, hidden ones included; the helpers below search it, so their first
        /// match is the earliest in that order.
        /// </summary>
        internal static IEnumerable<T> All<T>(Element root) where T : Element =>
            (root is T t ? new[] { t } : new T[0]).Concat(((IElementController)root).LogicalChildren.SelectMany(All<T>));

        /// <summary>The elements a user sees: none under a hidden one (a tab of the admin, a closed panel).</summary>
        internal static IEnumerable<T> Shown<T>(Element root) where T : Element => root is VisualElement v && !v.IsVisible ? new T[0] :
            (root is T t ? new[] { t } : new T[0]).Concat(((IElementController)root).LogicalChildren.SelectMany(Shown<T>));

        /// <summary>
        /// Uses First, not Single: when entries share a placeholder the earliest in tree order is
        /// written, and none at all throws.
        /// </summary>
        internal static void Type(Page page, string placeholder, string text) => All<Entry>(page).First(e => e.Placeholder == placeholder).Text = text;

        /// <summary>
        /// Single throws when no picker or more than one carries the title, so a duplicate title
        /// fails the test instead of picking one silently.
        /// </summary>
        internal static Picker Pick(Page page, string title) => All<Picker>(page).Single(p => p.Title == title);

        /// <summary>Picks the entry shown with a label in the picker of a title on the visible page.</summary>
        internal static void Choose(AppRun run, string title, string label)
        {
            var picker = Pick(run.Page, title);
            // Checking first makes a missing option fail with the items listed, rather than
            // IndexOf returning -1 and clearing the selection.
            Assert.Contains(label, picker.Items);
            run.Run(() => picker.SelectedIndex = picker.Items.IndexOf(label));
        }

        /// <summary>The switch that follows a label.</summary>
        internal static Switch Toggle(Element root, string label) => All<View>(root).SkipWhile(v => (v as Label)?.Text != label).OfType<Switch>().First();

        /// <summary>The switch that follows the label of a right on the rights tab.</summary>
        static Switch Right(Page page, string right) => Toggle(All<AdvDroitAccesPage>(page).Single(), right);

        /// <summary>
        /// Taps the command of the current page's toolbar item with this text; First throws if the
        /// page has no such item.
        /// </summary>
        internal static void Menu(AppRun run, string text) => run.Tap(run.Page.ToolbarItems.First(t => t.Text == text).Command);

        /// <summary>
        /// Returns whether the dashboard shows the admin as connected after the password is typed
        /// into the popup that the admin menu opens and its only button is tapped.
        /// </summary>
        static bool Login(AppRun run, string pwd)
        {
            Menu(run, Constants.TitleAdmin);
            var popup = Assert.IsType<UserInputPage>(run.Page);
            All<Entry>(popup).Single().Text = pwd;
            run.Tap(All<Button>(popup).Single().Command);
            // A refused password leaves the popup on top, so it is popped first; otherwise the
            // cast below would read the popup instead of the dashboard.
            if (run.Page is UserInputPage) run.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
            return ((DashboardPageViewModel)run.Page.BindingContext).IsAdminConnected;
        }

        [Fact]
        public void AdminLogsInChangesPasswordAndSettingsSurviveARestart()
        {
            var run = new AppRun();
            // As the head-office import brings them: the admin password's hash, a payment mode.
            run.Resolve<IPrefsService>().SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("first"));
            run.Resolve<IDataService>().Add(new Mode { Id = 1, Label = "Cash" });
            AuxHelpers.InitAux(run.Resolve<IDataService>());
            // The wrong password must leave the admin disconnected before the right one connects
            // it.
            Assert.False(Login(run, "wrong"));
            Assert.True(Login(run, "first"));

            Menu(run, Constants.miSettings);
            var settings = Assert.IsType<AdvSettingsPage>(run.Page);
            // The three fields are found by placeholder; the old password matches the stored hash,
            // and the new one and its confirmation agree, so the logins after the restart show the
            // change took effect.
            foreach (var (field, pwd) in new[] { ("OldPwd", "first"), ("NewPwd", "second"), ("ConfirmPwd", "second") }) Type(settings, field, pwd);
            run.Tap(All<Button>(settings).First(b => b.Text == "Enviar").Command);
            // A chained assignment switches both rights on; the price right later unlocks the
            // price entry for a seller.
            Right(settings, "AllowModifyInfosProds").IsToggled = Right(settings, "AllowModifyPrice").IsToggled = true;
            Type(settings, "RaisonSociale", "Acme");
            Type(settings, "Adresse", "12 rue du Port");
            (Pick(settings, "PickerPieceOptQteSelectedIndex").SelectedIndex, Pick(settings, "PickerInvOptQteSelectedIndex").SelectedIndex) = (1, 2);
            // The picker index is the enum value itself, so PrinterType reads back the same number
            // after the restart.
            Pick(settings, "Printer").SelectedIndex = (int)Constants.PrinterType.NetworkPrinter;
            Type(settings, "IP", "127.0.0.1");
            // This is the first switch of the photo tab; after the restart the test reads it back
            // as IsPhotoDataCompressed.
            All<Switch>(All<AdvPhotoPage>(settings).Single()).First().IsToggled = true;
            All<Picker>(settings).Single(p => p.Title == "SelectedTheme").SelectedIndex = 2;
            // The theme applies at once, before the page is left.
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            // Selects the tab at index 4, which the admin must find selected again when reopening
            // the settings.
            All<TabView>(settings).Single().SelectedIndex = 4;
            // Leaving through Prism is the last step before the restart, so everything checked
            // after it must already be stored.
            run.Run(() => Prism.Navigation.INavigationServiceExtensions.GoBackAsync(Prism.Navigation.PageNavigationService.For(settings)));

            // A new AppRun over the same data folder acts as a restart, so only stored values
            // survive.
            run = new AppRun(run.DataDir);
            var s = run.Resolve<IAppSettings>();
            Assert.Equal(("Acme", "12 rue du Port", true, true, OSAppTheme.Dark), (s.RaisonSociale, s.Adresse, s.AllowModifyInfosProds, s.IsPhotoDataCompressed, Application.Current.UserAppTheme));
            // Reused after the seller flips switches, to show those flips leave the printer and
            // quantity choices as the admin stored them.
            void Kept() => Assert.Equal(((int)Constants.PrinterType.NetworkPrinter, "127.0.0.1", 1, 2), (s.PrinterType, s.PrinterIpAddress, s.PieceOptQte, s.InvQteOption));
            Kept();

            // The seller: the price right lets him type a server product's price; in the settings he changes no right.
            var prod = new Produit { Code = "P7", Designation = "Farine", OriginId = 7 };
            run.Resolve<IDataService>().Add(prod);
            // Opens the stock list from its dashboard tile; the product just added is its only
            // item.
            var stock = (ProduitsListingPageViewModel)SynchTests.Open(run, "ProduitsListingPage");
            run.Press(stock.EditItemCommand, stock.Items.Single());
            // The price entry is editable because the admin granted the price right before the
            // restart.
            Assert.False(All<Entry>(run.Page).Single(e => e.Placeholder == "PrixVente1").IsReadOnly);
            run.Back();
            // The second back goes from the list to the dashboard, whose toolbar holds the
            // settings menu.
            run.Back();
            Menu(run, Constants.miSettings);
            Assert.Equal((1, 1, 2), (Pick(run.Page, "Printer").SelectedIndex, Pick(run.Page, "PickerPieceOptQteSelectedIndex").SelectedIndex, Pick(run.Page, "PickerInvOptQteSelectedIndex").SelectedIndex));
            // Shown skips every switch under a hidden element, so the rights on the hidden admin
            // tab stay out of reach, and the check below expects them unchanged.
            foreach (var toggle in Shown<Switch>(run.Page)) toggle.IsToggled = !toggle.IsToggled;
            run.Back();
            Kept();
            var users = run.Resolve<IUserManagerService>();
            // The right the admin granted is still on, and one that was never granted is still
            // off.
            Assert.Equal((true, false), (users.CanAccess(Constants.PermAllowModifyInfosProds), users.CanAccess(Constants.PermCmdMaskAsLivree)));

            // The old password no longer connects; the new one does.
            Assert.False(Login(run, "first"));
            Assert.True(Login(run, "second"));
            Menu(run, Constants.miSettings);
            // The tab chosen before the restart is selected again, and the admin tab is visible
            // now that the admin is connected.
            Assert.Equal(4, All<TabView>(run.Page).Single().SelectedIndex);
            Assert.True(All<TabViewItem>(run.Page).Single(t => t.Text == "admin").IsVisible);
            run.Run(() => run.Page.Navigation.PopAsync());
            // With the admin connected, the same menu disconnects and asks through a dialog that
            // Headless records.
            Menu(run, Constants.TitleAdmin);
            Assert.False(((DashboardPageViewModel)run.Page.BindingContext).IsAdminConnected);
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.WantToDisconnect));
        }

        [Fact]
        public void PasswordChangeNeedsTheAdminTheOldPasswordAndAMatchingConfirmation()
        {
            var run = new AppRun();
            run.Resolve<IPrefsService>().SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("a"));
            var users = run.Resolve<IUserManagerService>();
            // No admin is logged in yet, so even the correct old password is refused.
            Assert.False(users.ChangePwd("a", "b").Success);
            users.Login("a");
            // Logged in, a wrong old password is still refused.
            Assert.False(users.ChangePwd("x", "b").Success);
            Menu(run, Constants.miSettings);
            var vm = (AdvSettingsPageViewModel)run.Page.BindingContext;
            (vm.OldPwd, vm.NewPwd, vm.ConfirmPwd) = ("a", "b", "c");
            // New password and confirmation differ, so the mismatch message shows.
            run.Press(vm.ChangePwCommand);
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.PwdsNottheSame));
            // The first password still logs in, so none of these attempts changed it.
            Assert.True(users.Login("a").Success);
        }
    }
}
