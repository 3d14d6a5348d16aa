/*
 * Checks reporting in two ways. The statistics page counts and sums a fixed set of documents,
 * payments, visits, parties and products, with and without a date period. An administrator
 * downloads FTP syntheses, sees a template filled with its data file, and meets the failure paths:
 * a file the server will not serve, then a missing remote folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Host;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class ReportingTests
    {
        /// <summary>
        /// Every record is stamped at 10:00, which decides whether it falls inside a period ending
        /// that day.
        /// </summary>
        static DateTime Day(int month, int day) => new DateTime(2026, month, day, 10, 0, 0);

        /// <summary>
        /// Types above 20 are flagged as loadings, so only the type-23 document counts as one.
        /// </summary>
        static Piece Doc(IDataService data, int id, int type, DateTime date, decimal net, decimal paid, Tiers tiers) =>
            new Piece { Id = id, Type = data.GetById<PieceType>(type), Date = date, Net = net, Versement = paid, Tiers = tiers,
                        IsChrgDechrg = type > 20, Details = new List<PieceDetail>() };

        [Fact]
        public void StatisticsCountAndSumTheRecordsAndAPeriodNarrowsThem()
        {
            var run = new AppRun();
            var data = run.Resolve<IDataService>();
            // Piece types must exist before Doc looks them up by id.
            run.Resolve<Qualatra.Core.Interfaces.IDatabaseManager>().InitPieceType();
            var cli = new Tiers { Id = 1, Code = "C", Type = 2, Solde = 100, Latitude = "36.7", Longitude = "3.1" };
            data.Add(cli);
            data.Add(new Tiers { Id = 2, Code = "F", Type = 1, Solde = -40 });
            // Two type-6 documents, 1000 (paid 400) and 500 (paid 500): count 2, turnover 1500,
            // paid 900, remaining 600.
            data.Add(Doc(data, 1, 6, Day(1, 10), 1000, 400, cli));
            var sent = Doc(data, 2, 6, Day(2, 10), 500, 500, cli);
            sent.IsSent = true;
            data.Add(sent);
            data.Add(Doc(data, 3, 12, Day(1, 15), 300, 0, cli));
            data.Add(Doc(data, 4, 23, Day(1, 5), 0, 0, null));
            // Two synchronized orders, one delivered and one not, give 2 synchronized, 1 delivered
            // and 1 undelivered.
            foreach (var (id, delivered) in new[] { (5, true), (6, false) })
            {
                var order = Doc(data, id, 12, Day(2, 5), 0, 0, cli);
                (order.IsSynchronized, order.IsLivree) = (true, delivered);
                data.Add(order);
            }
            data.Add(new Transact { Id = 1, Type = 1, Montant = 200, Date = Day(1, 12), Tiers = cli });
            data.Add(new Transact { Id = 2, Type = 2, Montant = 50, Date = Day(2, 2) });
            data.Add(new Visite { Id = 1, Type = 2, Date = Day(1, 11), Tiers = cli });
            data.Add(new Visite { Id = 2, Type = 1, Date = Day(2, 3) });
            // Only the first product has stock, so 1 is available, and its value is 4 × 2.5 = 10.
            data.Add(new Produit { Id = 1, Qte = 4, Pmp = 2.5m });
            data.Add(new Produit { Id = 2, Qte = 0, Pmp = 7m });

            var vm = run.Open<StatistiquesPageViewModel>(Pages.StatistiquesPage);
            Assert.Equal((2, 1500m, 900m, 600m, 1, 300m, 1, 1100m), (vm.BlCount, vm.BlChiffreAffaire, vm.TotalRglts, vm.TotalRestes, vm.BccCount, vm.BccChiffreAffaire, vm.ChrgmntCount, vm.TotalEspece));
            // Only the type-6 document 2 is sent, so the other 5 count as unsynchronized. Only the
            // client has coordinates, and only one visit has a party.
            Assert.Equal((2, 1, 1, 5, 2, 1, 100m, -40m), (vm.NbrVisites, vm.VisitesClis, vm.NbrPiecesSynchronisees, vm.NbrPiecesNonSynchronisees, vm.TiersCount, vm.TiersPositioned, vm.SoldesPositifs, vm.SoldesNegatifs));
            Assert.Equal((2, 1, 1), (vm.NbrCmdsSynch, vm.NbrCmdsLivrees, vm.NbrCmdsNonLivrees));
            Assert.Equal((1, 10m), (vm.ProduitDisponible, vm.StockValue));

            // January only: document 1 (1000), the 200 receipt and the Jan 11 visit. The 50
            // payment is dated in February.
            run.Run(() => (vm.StartDate, vm.EndDate, vm.IsPeriodEnabled) = (new DateTime(2026, 1, 1), new DateTime(2026, 1, 31), true));
            Assert.Equal((1, 1000m, 200m, 0m, 1), (vm.BlCount, vm.BlChiffreAffaire, vm.TotalEnc, vm.TotalDec, vm.NbrVisites));
            run.Run(() => vm.IsPeriodEnabled = false);
            // Turning the period off restores the full totals: 200 + 50 = 250 across both
            // directions.
            Assert.Equal((2, 1500m, 250m), (vm.BlCount, vm.BlChiffreAffaire, vm.TotalEnc + vm.TotalDec));
            // A period ends with the whole of its end day: records stamped at 10:00 on that day count.
            run.Run(() => (vm.StartDate, vm.EndDate, vm.IsPeriodEnabled) = (new DateTime(2026, 1, 10), new DateTime(2026, 1, 12), true));
            Assert.Equal((1, 200m, 1), (vm.BlCount, vm.TotalEnc, vm.NbrVisites));
            run.Run(() => vm.IsPeriodEnabled = false);
            // The start date stays at Jan 10 from before, so the period is that single day.
            // Document 1 is in, while the Jan 12 receipt is out.
            run.Run(() => (vm.EndDate, vm.IsPeriodEnabled) = (new DateTime(2026, 1, 10), true));
            Assert.Equal((1, 1000m, 0m), (vm.BlCount, vm.BlChiffreAffaire, vm.TotalEnc));
        }

        [Fact]
        public void AnAdminDownloadsTheSynthesesOverFtpAndSeesOneFilled()
        {
            using var ftp = new LocalFtp();
            var root = Path.Combine(ftp.Root, "synth");
            // Writes a file under the synth root, creating its folder first.
            void Put(string dir, string name, string text) => File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, dir)).FullName, name), text);
            // The remote tree holds an empty meta file, a data file, an HTML template with
            // placeholders and a list naming that template in the Commercial group.
            Put("", Constants.SynthMetaFilename, "");
            Put(Constants.SynthDataFoler, "ca.json", "1234.50");
            Put(Constants.SynthTemplFoler, "sales.html", "<h1>[%title%]</h1><p><$ca.json$></p>");
            Put(Constants.SynthTemplFoler, "list.meta", "[{'Id':1,'Label':'Sales','Filename':'sales.html','Group':'Commercial'}]");

            var run = new AppRun();
            var settings = run.Resolve<IAppSettings>();
            (settings.DataStorage, settings.Server, settings.UserName, settings.Password, settings.RemoteDirectorySynthesesPath) =
                (Constants.DataStorageFtp, ftp.Host, LocalFtp.User, LocalFtp.Password, "/synth");
            settings.SaveAllSettings();
            SettingsTests.Menu(run, Constants.TitleSyntheses);
            // Before an administrator logs in, opening the syntheses only shows the access-denied
            // dialog.
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.AccessDenied));

            // Stores the hash of pw as the saved password, so logging in with pw succeeds.
            run.Resolve<IPrefsService>().SetString(Constants.PrefsCryptedPwd, SecurityUtils.GetHash("pw"));
            Assert.True(run.Resolve<IUserManagerService>().Login("pw").Success);
            SettingsTests.Menu(run, Constants.TitleSyntheses);
            var menu = (SynthesesMenuPageViewModel)Assert.IsType<SynthesesMenuPage>(run.Page).BindingContext;
            // Pumps the UI loop in 400 ms slices until the condition holds or 30 seconds pass.
            void Wait(Func<bool> done) => run.Loop.Pump(TimeSpan.FromMilliseconds(400), done, TimeSpan.FromSeconds(30));
            run.Press(menu.RefreshCommand);
            Wait(() => menu.Grouped.Any());
            var group = Assert.Single(menu.Grouped, g => g.LongName == "Commercial");
            run.Press(menu.DispalySyntheseCommand, group.Single());
            // The title placeholder becomes the list label, and the data placeholder is replaced
            // by the file's content.
            Assert.Equal("<h1>Sales</h1><p>1234.50</p>", ((SynthesesPageViewModel)Assert.IsType<SynthesesPage>(run.Page).BindingContext).HtmlSource.Html);

            run.Run(() => run.Page.Navigation.PopAsync());
            // A data file the server will not hand over (it leads out of the served folder) fails the download: the user
            // is told, and no new update time is recorded.
            File.CreateSymbolicLink(Path.Combine(root, Constants.SynthDataFoler, "out.json"), typeof(ReportingTests).Assembly.Location);
            // Snapshot of the last update time and the dialog count, so the outcome of the failing
            // download can be told apart from earlier ones.
            var (updated, shown) = (settings.SynthLastUpdateData, Headless.Dialogs.Count);
            run.Press(menu.SynchSynthesesCommand);
            Wait(() => Headless.Dialogs.Count > shown || settings.SynthLastUpdateData != updated);
            // Both the setting and its stored preference must keep the earlier update time.
            Assert.Equal(updated, settings.SynthLastUpdateData);
            Assert.Equal(updated, run.Resolve<IPrefsService>().GetString(Constants.PrefsSynthLastUpdateData, null));
            Assert.Contains(Headless.Dialogs.Skip(shown), d => d.Contains(Constants.TitleImport));
            File.Delete(Path.Combine(root, Constants.SynthDataFoler, "out.json"));
            // Cleaning empties the grouped list at once.
            run.Press(menu.CleanSynthesesCommand);
            Assert.Empty(menu.Grouped);
            // With the remote root deleted, the next download reports that the remote folder does
            // not exist.
            Directory.Delete(root, true);
            run.Press(menu.SynchSynthesesCommand);
            Wait(() => Headless.Dialogs.Any(d => d.Contains(Constants.RemoteFolderNotExist)));
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.RemoteFolderNotExist));
        }
    }
}
