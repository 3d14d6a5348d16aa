/*
 * These tests exercise the FTP and Dropbox storage settings end to end, against a LocalFtp server
 * and a temporary Dropbox folder. The app reports outcomes as console lines tagged "[toast]".
 * Start redirects Console output into a StringWriter, and Toast waits for the first tagged line
 * written after a recorded offset. Each test puts back the original Console.Out in finally,
 * because the redirection is process-wide.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class RemoteStorageTests
    {
        /// <summary>
        /// Console is redirected before AppRun is created, so every toast the app writes is
        /// captured. The writer is wrapped with TextWriter.Synchronized because toasts can be
        /// written from threads other than the test's. It then goes from the dashboard to the
        /// advanced settings page and returns the pieces tests need.
        /// </summary>
        static (AppRun run, DashboardPageViewModel dash, AdvSettingsPageViewModel vm, StringWriter log) Start()
        {
            var log = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(log));
            var run = new AppRun();
            var dash = (DashboardPageViewModel)run.Page.BindingContext;
            run.Press(dash.GoToSettingsCommand);
            return (run, dash, Assert.IsType<AdvSettingsPageViewModel>(Assert.IsType<AdvSettingsPage>(run.Page).BindingContext), log);
        }

        static string Toast(AppRun run, StringWriter log, int before)
        {
            // Pumps the app loop in 400 ms steps until a "[toast]" line appears at or after offset
            // before, giving up after 30 seconds.
            run.Loop.Pump(TimeSpan.FromMilliseconds(400), () => log.ToString().IndexOf("[toast]", before) >= 0, TimeSpan.FromSeconds(30));
            var s = log.ToString();
            var i = s.IndexOf("[toast]", before);
            // Returns the toast line from the tag up to, but not including, its newline, or null
            // if none arrived in time.
            return i < 0 ? null : s.Substring(i, s.IndexOf('\n', i) - i);
        }

        [Fact]
        public void FtpTestCleanAndPhotos()
        {
            var console = Console.Out;
            using var ftp = new LocalFtp();
            try
            {
                var (run, dash, vm, log) = Start();
                // Switching storage in settings must show at once on the dashboard's Storage.
                vm.DataStorage = Constants.DataStorageFtp;
                Assert.Equal(Constants.DataStorageFtp, dash.Storage);
                vm.Server = "127.0.0.1";
                vm.DefaultPort = ftp.Port;
                vm.UserName = LocalFtp.User;
                vm.Password = "wrong";
                vm.RemoteDirectoryExportPath = "/export";
                vm.RemoteDirectoryPhotoPath = "/photos";

                // The log length is recorded before each press, so only toasts from that press are
                // matched.
                int n = log.ToString().Length;
                run.Press(vm.TestFtpConnectionCommand);
                // With the wrong password the toast must carry the FTP 530 reply.
                Assert.Contains("530", Toast(run, log, n));

                vm.Password = LocalFtp.Password;
                n = log.ToString().Length;
                run.Press(vm.TestFtpConnectionCommand);
                Assert.Equal("[toast] " + Constants.SuccessfulConnection, Toast(run, log, n).TrimEnd());
                run.Back();   // the dashboard's menu
                n = log.ToString().Length;
                run.Press(dash.SynchPhotosCommand);
                // The remote photo folder does not exist on the server yet, so photo sync must
                // report that.
                Assert.Contains(Constants.RemotePhotoDirNotExist, Toast(run, log, n));
                n = log.ToString().Length;
                run.Press(dash.TestConnectionToServerCommand);
                Assert.Equal("[toast] " + Constants.SuccessfulConnection, Toast(run, log, n).TrimEnd());

                // Files are written straight into the server's export folder. Cleaning the remote
                // data folder must delete them all.
                var export = Directory.CreateDirectory(Path.Combine(ftp.Root, "export")).FullName;
                File.WriteAllText(Path.Combine(export, "a.json"), "{}");
                File.WriteAllText(Path.Combine(export, "b.json"), "{}");
                n = log.ToString().Length;
                run.Press(dash.CleanRemoteDataFolderCommand);
                Toast(run, log, n);
                Assert.Empty(Directory.GetFiles(export));

                var data = run.Resolve<IDataService>();
                // Each product's Photo is its file name. The zip entries hold "img " plus that
                // name, so after sync the local file at FullPathPhoto must contain exactly that
                // text.
                var ids = new[] { "p1.jpg", "p2.jpg" }.Select(f => data.Add(new Produit { Code = f, Designation = f, Photo = f })).ToArray();
                var photos = Directory.CreateDirectory(Path.Combine(ftp.Root, "photos")).FullName;
                using (var zip = ZipFile.Open(Path.Combine(photos, "pack" + Constants.ZipFileExt), ZipArchiveMode.Create))
                    foreach (var f in new[] { "p1.jpg", "p2.jpg" })
                        using (var w = new StreamWriter(zip.CreateEntry(f).Open())) w.Write("img " + f);
                n = log.ToString().Length;
                run.Press(dash.SynchPhotosCommand);
                Assert.Contains(Constants.SynchPhotoCompleted, Toast(run, log, n));
                foreach (var id in ids)
                {
                    var p = data.GetById<Produit>(id);
                    Assert.Equal("img " + p.Photo, File.ReadAllText(p.FullPathPhoto));
                }

                // Deleting the pack empties the remote folder. Syncing all product photos then
                // uploads the two local photos back, and the test waits until both are there.
                File.Delete(Path.Combine(photos, "pack" + Constants.ZipFileExt));
                run.Press(run.Open<ProduitsListingPageViewModel>(Pages.ProduitsListingPage).SynchAllProdsPhotoCommand);
                run.Loop.Pump(TimeSpan.FromMilliseconds(400), () => Directory.GetFiles(photos).Length == 2, TimeSpan.FromSeconds(30));
                Assert.Equal(new[] { "img p1.jpg", "img p2.jpg" }, Directory.GetFiles(photos).OrderBy(f => f).Select(File.ReadAllText));
            }
            finally { Console.SetOut(console); }
        }

        [Fact]
        public void DropboxLoginAndTest()
        {
            var console = Console.Out;
            // A fresh temp folder, named with a Guid, is exposed through QUALATRA_DROPBOX for this
            // run. The variable is cleared in finally.
            var box = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbx-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.SetEnvironmentVariable("QUALATRA_DROPBOX", box);
            try
            {
                var (run, dash, vm, log) = Start();
                vm.DataStorage = Constants.DataStorageDbx;
                Assert.True(vm.DbxDataStorage);
                Assert.Equal(Constants.DataStorageDbx, dash.Storage);
                int n = log.ToString().Length;
                run.Press(vm.DbxTestConnectionCommand);
                Toast(run, log, n);
                // Before an app key is set, the connection test writes DbxClientNull to the log.
                Assert.Contains(Constants.DbxClientNull, log.ToString().Substring(n));
                vm.DbxAppKey = "app-key";
                run.Run(() => vm._PrepareLogin());
                // Prepares the login, then feeds the URL of the login web view to the code flow.
                // This must leave a refresh token in the app settings.
                run.Run(() => vm.ProcessCodeFlowAsync(((UrlWebViewSource)vm.WvSource).Url));
                Assert.False(string.IsNullOrEmpty(run.Resolve<IAppSettings>().DbxRefreshToken));

                run.Back();
                n = log.ToString().Length;
                run.Press(dash.TestConnectionToServerCommand);
                Assert.Equal("[toast] " + Constants.SuccessfulConnection, Toast(run, log, n).TrimEnd());

                run.Press(dash.GoToSettingsCommand);
                // Clearing the token from settings must empty the stored refresh token.
                run.Press(run.Vm<AdvSettingsPageViewModel>().ClearRefreshTokenCommand);
                Assert.True(string.IsNullOrEmpty(run.Resolve<IAppSettings>().DbxRefreshToken));
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("QUALATRA_DROPBOX", null);
            }
        }
    }
}
