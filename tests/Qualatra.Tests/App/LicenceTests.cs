/*
 * Runs the licence flow of the About page as a physical device. An admin logs in and sends a
 * licence request through the activation form to a local FTP server. The admin then asks for
 * activation while no licence exists. Console output is captured so the toasts can be read. Both
 * the console and the device-type variable are restored in finally blocks, so later tests in the
 * collection see neither; the second test shows the activation form refused when no admin is
 * logged in.
 */
using System;
using System.IO;
using System.Linq;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Essentials;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class LicenceTests
    {
        [Fact]
        public void AboutShowsNoLicenceRequestIsUploadedAndActivationFindsNoLicence()
        {
            // The variable is process-wide, so it is set before AppRun is built and cleared in
            // finally.
            Environment.SetEnvironmentVariable("QUALATRA_DEVICE_TYPE", "Physical");
            var console = Console.Out;
            var log = new StringWriter();
            // TextWriter.Synchronized serializes writes from any thread into the log the toast
            // checks read.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                using var ftp = new LocalFtp();
                var run = new AppRun();
                var prefs = run.Resolve<IPrefsService>();
                prefs.SetString(Constants.PrefsLicFtpHost, ftp.Host);
                prefs.SetString(Constants.PrefsLicFtpUser, LocalFtp.User);
                prefs.SetString(Constants.PrefsLicFtpPassword, LocalFtp.Password);
                // The stored hash must match the password given to Login. The admin session is
                // what lets the activation form open.
                prefs.SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("admin-pw"));
                Assert.True(run.Resolve<IUserManagerService>().Login("admin-pw").Success);

                var dashboard = (DashboardPageViewModel)run.Page.BindingContext;
                run.Press(dashboard.NavigateCommand, Pages.AboutPage);
                var about = Assert.IsType<AboutPageViewModel>(Assert.IsType<AboutPage>(run.Page).BindingContext);
                Assert.False(about.LicActivated);
                var uuid = run.Run(() => SecureStorage.GetAsync(Constants.uuid));
                // The device shown is the last five characters of the stored uuid, upper-cased.
                Assert.Equal(uuid.Substring(uuid.Length - 5).ToUpper(), about.Device);

                run.Press(about.DisplayActivationFormCommand);
                var form = Assert.IsType<ActivationFormPageViewModel>(Assert.IsType<ActivationFormPage>(run.Page).BindingContext);
                form.LicRequest.FullName = "Amina Test";
                form.LicRequest.Email = "amina@shop.test";
                // The first OK lacks a description, so ValidSummary is filled and the form stays
                // open.
                run.Press(form.OnOkCommand);
                Assert.False(string.IsNullOrEmpty(form.ValidSummary));
                Assert.IsType<ActivationFormPage>(run.Page);

                form.LicRequest.Description = "Van 3";
                run.Press(form.OnOkCommand);
                Assert.IsType<AboutPage>(run.Page);
                // Pumps every 400 ms until IsRequest turns true or 30 s pass, because the upload
                // finishes after the page has returned.
                run.Loop.Pump(TimeSpan.FromMilliseconds(400), () => about.IsRequest, TimeSpan.FromSeconds(30));
                // Exactly one file must reach the FTP root. It holds the form fields and the
                // device uuid.
                var sent = Directory.GetFiles(ftp.Root, "*", SearchOption.AllDirectories).Select(File.ReadAllText).Single();
                Assert.Contains("Amina Test", sent);
                Assert.Contains("Van 3", sent);
                Assert.Contains(uuid, sent);

                // With no licence on the server, activation toasts LicenseNotFound and stores no
                // licence content.
                run.Press(about.CopyActivationCommand);
                run.Loop.Pump(TimeSpan.FromMilliseconds(400), () => log.ToString().Contains("[toast]"), TimeSpan.FromSeconds(30));
                Assert.Contains("[toast] " + Constants.LicenseNotFound, log.ToString());
                Assert.False(about.LicActivated);
                Assert.Null(run.Run(() => SecureStorage.GetAsync(Constants.PrefsLicenseContent)));

                // A request right after the first is answered with TryAgainLater as the last
                // toast.
                run.Press(about.CopyActivationCommand);
                Assert.EndsWith("[toast] " + Constants.TryAgainLater, log.ToString().TrimEnd());
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("QUALATRA_DEVICE_TYPE", null);
            }
        }

        [Fact]
        public void ActivationFormIsRefusedWithoutAdmin()
        {
            Environment.SetEnvironmentVariable("QUALATRA_DEVICE_TYPE", "Physical");
            try
            {
                var run = new AppRun();
                run.Press(((DashboardPageViewModel)run.Page.BindingContext).NavigateCommand, Pages.AboutPage);
                // Cleared first, so only dialogs raised by the press below are checked.
                Qualatra.Host.Headless.Dialogs.Clear();
                // Without a login the run is not admin: the About page stays and AdminModeRequired
                // is shown.
                run.Press(((AboutPageViewModel)run.Page.BindingContext).DisplayActivationFormCommand);
                Assert.IsType<AboutPage>(run.Page);
                Assert.Contains(Qualatra.Host.Headless.Dialogs, d => d.Contains(Constants.AdminModeRequired));
            }
            finally { Environment.SetEnvironmentVariable("QUALATRA_DEVICE_TYPE", null); }
        }
    }
}
