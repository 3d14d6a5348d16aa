using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Entities;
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
        internal static IEnumerable<T> All<T>(Element root) where T : Element
        {
            if (root is T t) yield return t;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var found in All<T>(child)) yield return found;
        }

        internal static void Type(Page page, string placeholder, string text) =>
            All<Entry>(page).First(e => e.Placeholder == placeholder).Text = text;

        internal static void Menu(AppRun run, string text) =>
            run.Tap(run.Page.ToolbarItems.First(t => t.Text == text).Command);

        static void Login(AppRun run, string pwd)
        {
            Menu(run, Constants.TitleAdmin);
            var popup = Assert.IsType<UserInputPage>(run.Page);
            All<Entry>(popup).Single().Text = pwd;
            run.Tap(All<Button>(popup).Single().Command);
        }

        [Fact]
        public void AdminLogsInChangesPasswordAndSettingsSurviveARestart()
        {
            var run = new AppRun();
            // What the head-office import brings: the admin password's hash and the payment modes.
            run.Resolve<IPrefsService>().SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("first"));
            var data = run.Resolve<IDataService>();
            data.Add(new Mode { Id = 1, Label = "Cash" });
            AuxHelpers.InitAux(data);
            var dash = (DashboardPageViewModel)run.Page.BindingContext;
            Login(run, "wrong");
            Assert.False(dash.IsAdminConnected);
            Assert.IsType<UserInputPage>(run.Page);
            run.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
            Login(run, "first");
            Assert.True(dash.IsAdminConnected);
            Assert.IsType<DashboardPage>(run.Page);

            Menu(run, Constants.miSettings);
            var settings = Assert.IsType<AdvSettingsPage>(run.Page);
            Type(settings, "OldPwd", "first");
            Type(settings, "NewPwd", "second");
            Type(settings, "ConfirmPwd", "second");
            run.Tap(All<Button>(settings).First(b => b.Text == "Enviar").Command);
            All<Switch>(All<AdvPreferencesPage>(settings).Single()).First().IsToggled = true;
            Type(settings, "RaisonSociale", "Acme");
            All<Switch>(All<AdvPhotoPage>(settings).Single()).First().IsToggled = true;
            All<Picker>(settings).Single(p => p.Title == "SelectedTheme").SelectedIndex = 2;
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            All<TabView>(settings).Single().SelectedIndex = 4;
            run.Run(() => Prism.Navigation.INavigationServiceExtensions.GoBackAsync(Prism.Navigation.PageNavigationService.For(settings)));

            run = new AppRun(run.DataDir);
            dash = (DashboardPageViewModel)run.Page.BindingContext;
            Login(run, "first");
            Assert.False(dash.IsAdminConnected);
            run.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
            Login(run, "second");
            Assert.True(dash.IsAdminConnected);
            var s = run.Resolve<IAppSettings>();
            Assert.Equal("Acme", s.RaisonSociale);
            Assert.True(s.AllowModifyInfosProds);
            Assert.True(s.IsPhotoDataCompressed);
            Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
            Menu(run, Constants.miSettings);
            Assert.Equal(4, All<TabView>(run.Page).Single().SelectedIndex);
            Assert.True(All<TabViewItem>(run.Page).Single(t => t.Text == "admin").IsVisible);
            run.Run(() => run.Page.Navigation.PopAsync());
            Menu(run, Constants.TitleAdmin);
            Assert.False(dash.IsAdminConnected);
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.WantToDisconnect));
        }

        [Fact]
        public void PasswordChangeNeedsTheAdminTheOldPasswordAndAMatchingConfirmation()
        {
            var run = new AppRun();
            run.Resolve<IPrefsService>().SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("a"));
            var users = run.Resolve<IUserManagerService>();
            Assert.False(users.ChangePwd("a", "b").Success);
            Assert.True(users.Login("a").Success);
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
