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
    [Collection("app")]
    public class SettingsTests
    {
        internal static IEnumerable<T> All<T>(Element root) where T : Element =>
            (root is T t ? new[] { t } : new T[0]).Concat(((IElementController)root).LogicalChildren.SelectMany(All<T>));

        static void Type(Page page, string placeholder, string text) => All<Entry>(page).First(e => e.Placeholder == placeholder).Text = text;

        internal static void Menu(AppRun run, string text) => run.Tap(run.Page.ToolbarItems.First(t => t.Text == text).Command);

        static bool Login(AppRun run, string pwd)
        {
            Menu(run, Constants.TitleAdmin);
            var popup = Assert.IsType<UserInputPage>(run.Page);
            All<Entry>(popup).Single().Text = pwd;
            run.Tap(All<Button>(popup).Single().Command);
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
            Assert.False(Login(run, "wrong"));
            Assert.True(Login(run, "first"));

            Menu(run, Constants.miSettings);
            var settings = Assert.IsType<AdvSettingsPage>(run.Page);
            foreach (var (field, pwd) in new[] { ("OldPwd", "first"), ("NewPwd", "second"), ("ConfirmPwd", "second") }) Type(settings, field, pwd);
            run.Tap(All<Button>(settings).First(b => b.Text == "Enviar").Command);
            All<Switch>(All<AdvPreferencesPage>(settings).Single()).First().IsToggled = true;
            Type(settings, "RaisonSociale", "Acme");
            All<Switch>(All<AdvPhotoPage>(settings).Single()).First().IsToggled = true;
            All<Picker>(settings).Single(p => p.Title == "SelectedTheme").SelectedIndex = 2;
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            All<TabView>(settings).Single().SelectedIndex = 4;
            run.Run(() => Prism.Navigation.INavigationServiceExtensions.GoBackAsync(Prism.Navigation.PageNavigationService.For(settings)));

            run = new AppRun(run.DataDir);
            Assert.False(Login(run, "first"));
            Assert.True(Login(run, "second"));
            var s = run.Resolve<IAppSettings>();
            Assert.Equal(("Acme", true, true, OSAppTheme.Dark), (s.RaisonSociale, s.AllowModifyInfosProds, s.IsPhotoDataCompressed, Application.Current.UserAppTheme));
            Menu(run, Constants.miSettings);
            Assert.Equal(4, All<TabView>(run.Page).Single().SelectedIndex);
            Assert.True(All<TabViewItem>(run.Page).Single(t => t.Text == "admin").IsVisible);
            run.Run(() => run.Page.Navigation.PopAsync());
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
            Assert.False(users.ChangePwd("a", "b").Success);
            users.Login("a");
            Assert.False(users.ChangePwd("x", "b").Success);
            Menu(run, Constants.miSettings);
            var vm = (AdvSettingsPageViewModel)run.Page.BindingContext;
            (vm.OldPwd, vm.NewPwd, vm.ConfirmPwd) = ("a", "b", "c");
            run.Tap(vm.ChangePwCommand);
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.PwdsNottheSame));
            Assert.True(users.Login("a").Success);
        }
    }
}
