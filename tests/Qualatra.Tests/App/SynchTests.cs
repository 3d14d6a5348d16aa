/*
 * Checks sending and receiving through the app against a local FTP server and a Dropbox folder on
 * disk. PassedLicence answers every licence check positively, and BehindTheCheck puts it into the
 * container. The send and receive tests first act without it and expect the invalid-licence
 * message on the console, then act again on a dashboard made after registering it. UseFtp points
 * the settings at the server, Records and Put seed the database or the import folder, and Until
 * waits on the busy flag or console output while transfers run off the UI loop. Sent reads back
 * what reached an export folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Interfaces.Synch;
using Qualatra.Host;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Services;
using Qualatra.Infrastructure.Services.synch;
using Qualatra.ViewModels;
using Xunit;

namespace Qualatra.Tests.App
{
    /// <summary>The licence double of these tests: they begin behind the check.</summary>
    public sealed class PassedLicence : ILicenseManager
    {
        public Task<bool> IsLicValid() => Task.FromResult(true);
        /// <summary>
        /// Validation and access checks both report success, so no path stops at the licence.
        /// </summary>
        public Task<OperationResultsWithData> Validate() => Task.FromResult(new OperationResultsWithData { Success = true });
        public LicInfos LicenseSummary() => new LicInfos { Em = "t", Index = "1" };
        public Task<OperationResults> CanAccess(Constants.Context ctxt) => Task.FromResult(new OperationResults { Success = true });

        /// <summary>Hands the double to the services that check the licence, and to the pages made after this.</summary>
        public static void BehindTheCheck(AppRun run)
        {
            // Casting the container to its registry interface lets registrations be added while
            // the app is running.
            var reg = (IContainerRegistry)run.App.Container;
            reg.RegisterInstance<ILicenseManager>(new PassedLicence());
            // Registering the importer and synch services again after the double lets the
            // instances resolved from here on take it, instead of those resolved before.
            reg.RegisterSingleton<IDataImporter, DataImporter>();
            reg.RegisterSingleton<ISynchService, SynchService>();
            reg.RegisterSingleton<ISyncherService, SyncherService>();
        }
    }

    /// <summary>
    /// These tests share the console writer, environment variables and the app instance, so they
    /// run one at a time within the collection.
    /// </summary>
    [Collection("app")]
    public class SynchTests
    {
        internal static void UseFtp(AppRun run, LocalFtp ftp)
        {
            // Sets the local server's host and account, a 5000 ms timeout, moving of imported
            // files, and the three remote folders; SaveAllSettings stores them before any service
            // reads them.
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            s.DataStorage = Constants.DataStorageFtp; s.Server = ftp.Host; s.UserName = LocalFtp.User; s.Password = LocalFtp.Password;
            s.Timeout = 5000; s.MoveImportedData = true;
            s.RemoteDirectoryExportPath = "/export"; s.RemoteDirectoryImportPath = "/import"; s.RemoteDirectoryConfigsPath = "/cfg/configs";
            s.SaveAllSettings();
            // Put writes files into this folder, so it must exist on the server side first.
            Directory.CreateDirectory(Path.Combine(ftp.Root, "import"));
        }

        /// <summary>
        /// Seeds one customer with two documents, a payment and a visit, all dated today; their
        /// labels and amounts are what the send tests look for in the export.
        /// </summary>
        static (Piece, Piece, Transact, Visite) Records(AppRun run)
        {
            var db = run.Resolve<IDataService>();
            var tiers = new Tiers { Code = "C-77", Nom = "Client Sept" };
            db.Add(tiers);
            // Each document gets one line whose product code is P- plus its label, so DOC-A's line
            // exports as P-DOC-A; DOC-A carries a tax and DOC-B none, so both cases are sent.
            Piece Doc(string label, Taxe taxe) {
                var p = new Piece { Label = label, Type = new PieceType { Id = 2 }, Tiers = tiers, Date = DateTime.Today,
                    Details = new System.Collections.Generic.List<PieceDetail> { new PieceDetail { ProduitCode = "P-" + label, Qte = 3, PuHt = 12.5m, Taxe = taxe } } };
                db.Add(p);
                return p;
            }
            var t = new Transact { Description = "PAY-1", Montant = 40, Type = 1, Tiers = tiers, Date = DateTime.Today };
            var v = new Visite { Rmq = "VIS-1", Tiers = tiers, Date = DateTime.Today };
            db.Add(t); db.Add(v);
            return (Doc("DOC-A", new Taxe { Id = 4 }), Doc("DOC-B", null), t, v);
        }

        /// <summary>Lets the app run until the outcome shows (FTP work runs off the UI loop).</summary>
        internal static void Until(AppRun run, Func<bool> done) =>
            run.Run(async () => { for (var i = 0; i < 300 && !done(); i++) await Task.Delay(100); return 0; });

        static void Send(AppRun run, DashboardPageViewModel dash)
        {
            run.Press(dash.SynchronizeCommand);
            // Until polls up to 300 times at 100 ms, about 30 seconds; if the condition never
            // holds, the test goes on and its assertions report what did not happen.
            Until(run, () => !dash.IsBusy);
        }

        /// <summary>Hands the app the licence double and opens a dashboard made after it, whose view model holds the double.</summary>
        static DashboardPageViewModel LicensedDashboard(AppRun run)
        {
            PassedLicence.BehindTheCheck(run);
            // Prism navigates to a new dashboard whose view model is built after the double is
            // registered, and Vm returns that view model.
            run.Run(() => Prism.Navigation.PageNavigationService.For(run.Page).NavigateAsync(Qualatra.Pages.DashboardPage));
            return run.Vm<DashboardPageViewModel>();
        }

        internal static object Open(AppRun run, string page)
        {
            // First throws if no tile carries this page name, so a missing tile fails the test
            // here.
            var tile = ((DashboardPageViewModel)run.Page.BindingContext).HomePageItems.First(t => t.CommandParameter == page);
            run.Tap(tile.Command, tile.CommandParameter);
            // Returns the binding context of whatever page is on top after the tap, and callers
            // cast it to the view model they expect.
            return run.Page.BindingContext;
        }

        /// <summary>
        /// Joins all files in the folder with newlines; an absent folder reads as empty text, which
        /// is how a refused send shows.
        /// </summary>
        static string Sent(string folder) =>
            Directory.Exists(folder) ? string.Join("\n", Directory.GetFiles(folder).Select(File.ReadAllText)) : "";

        [Fact]
        public void SendingGoesToTheFtpExportFolderBehindTheLicenceCheck()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            UseFtp(run, ftp);
            var (a, b, t, v) = Records(run);
            var export = Path.Combine(ftp.Root, "export");

            // The app prints its alerts and messages to the console, so capturing the console
            // reveals the licence refusal.
            var log = new StringWriter();
            Console.SetOut(log);
            Send(run, (DashboardPageViewModel)run.Page.BindingContext);
            Assert.Contains(Constants.InvalidLicense, log.ToString());
            // After the refusal, nothing reaches the export folder.
            Assert.Equal("", Sent(export));

            Send(run, LicensedDashboard(run));
            var sent = Sent(export);
            // Every record shows up: both labels, a line's product code, the customer code, the
            // payment description and its amount of 40 written as 40.0, and the visit remark.
            foreach (var value in new[] { "DOC-A", "DOC-B", "P-DOC-A", "C-77", "PAY-1", "40.0", "VIS-1" })
                Assert.Contains(value, sent);
            var db = run.Resolve<IDataService>();
            // A successful send marks each record as sent, which keeps it out of later sends.
            Assert.True(db.GetById<Piece>(a.Id).IsSent && db.GetById<Piece>(b.Id).IsSent);
            Assert.True(db.GetById<Transact>(t.Id).IsSent && db.GetById<Visite>(v.Id).IsSent);

            // Marked as not sent from the journal, a document goes again.
            run.Resolve<IPrefsService>().SetBool(Constants.PermIsMarkItemsAsNotSent, true);
            // Emptying the folder means the checks below see only what the second send writes.
            foreach (var f in Directory.GetFiles(export)) File.Delete(f);
            var journal = (PieceJournalPageViewModel)Open(run, "PieceJournalPage");
            journal.SelectedEntity = db.GetById<Piece>(a.Id);
            // Marking needs the preference set above, and it clears IsSent on the selected
            // document alone.
            run.Press(journal.MarkSelAsNotSentCommand);
            Assert.False(db.GetById<Piece>(a.Id).IsSent);
            // Only DOC-A is unsent now, so this send must carry it and not DOC-B.
            run.Press(journal.SynchronizeCommand);
            Until(run, () => Sent(export).Contains("DOC-A"));
            Assert.Contains("DOC-A", Sent(export));
            Assert.DoesNotContain("DOC-B", Sent(export));
        }

        [Fact]
        public void SendingGoesToTheDropboxExportFolder()
        {
            // A new folder under the temp path, named with a GUID so that separate runs do not
            // share it.
            var box = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbx-" + Guid.NewGuid().ToString("N"))).FullName;
            // The assertions look for the export below the folder named in QUALATRA_DROPBOX.
            Environment.SetEnvironmentVariable("QUALATRA_DROPBOX", box);
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            // Selects Dropbox storage with an app key, a refresh token and the export folder.
            s.DataStorage = Constants.DataStorageDbx; s.DbxAppKey = "app"; s.DbxRefreshToken = "token"; s.RemoteDirectoryExportPath = "/export";
            // Discards drop the second document and the visit; only DOC-A and the payment are
            // checked.
            var (a, _, t, _) = Records(run);
            Send(run, LicensedDashboard(run));
            var sent = Sent(Path.Combine(box, "export"));
            Assert.Contains("DOC-A", sent);
            Assert.Contains("PAY-1", sent);
            Assert.True(run.Resolve<IDataService>().GetById<Piece>(a.Id).IsSent);
        }

        [Fact]
        public void LoadingAndUnloadingAreToldApartWhenSent()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            UseFtp(run, ftp);
            var db = run.Resolve<IDataService>();
            // Creates two loading documents of types 13 and 14, each with one line whose product
            // id is 500 plus the type (513 and 514), so every exported row can be traced to its
            // document.
            foreach (var type in new[] { 13, 14 })
                db.Add(new Piece { IsChrgDechrg = true, Type = new PieceType { Id = type }, Date = DateTime.Today,
                    Details = new System.Collections.Generic.List<PieceDetail> { new PieceDetail { ProduitOrigId = 500 + type, Qte = 1 } } });
            PassedLicence.BehindTheCheck(run);
            // Runs the loading strategy directly, with no dashboard, once the double is in place.
            run.Run(() => run.Resolve<IChargSynchStrategy>().Synch(null));
            // Of the export lines, the first one that opens with a bracket is parsed as a JSON
            // array of rows.
            var rows = Newtonsoft.Json.Linq.JArray.Parse(Sent(Path.Combine(ftp.Root, "export")).Split('\n').First(l => l.StartsWith("[")));
            // The row from type 13 must be flagged as a loading, and the row from type 14 must
            // not.
            Assert.True((bool)rows.Single(r => (int)r["ProdKey"] == 513)["IsChargement"]);
            Assert.False((bool)rows.Single(r => (int)r["ProdKey"] == 514)["IsChargement"]);
        }

        /// <summary>
        /// Serialises the rows to JSON and writes them under the server's import folder with the
        /// given file name.
        /// </summary>
        static void Put(LocalFtp ftp, string name, object rows) =>
            File.WriteAllText(Path.Combine(ftp.Root, "import", name), Newtonsoft.Json.JsonConvert.SerializeObject(rows));

        [Fact]
        public void ReceivingImportsHeadOfficeFilesBehindTheLicenceCheck()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            UseFtp(run, ftp);
            // Writes six files: products, customers, taxes, payment modes, one order line and a
            // price history, linked by keys, with the order pointing at customer 801, product 901,
            // tax 3 and mode 1.
            Put(ftp, "p" + Constants.extProd, new[] { new { origkey = 901, code = "PRD-1", design = "Huile", tvaOrigKey = 3, pv1 = 250m, qte = 8.0 } });
            Put(ftp, "t" + Constants.extTiers, new[] { new { origkey = 801, code = "CLI-1", nom = "Epicerie Nord", type = 1 } });
            Put(ftp, "v" + Constants.extTva, new[] { new { TvaOrigKey = 3, TvaLabel = "TVA19", TvaTaux = 19.0 } });
            Put(ftp, "m" + Constants.extMode, new[] { new { ModeOrigKey = 1, ModeLabel = "Espèces", CalcTimbre = false } });
            Put(ftp, "o" + Constants.extPce, new[] { new { PieceOrigKey = 701, PieceTypeKey = 12, TiersKey = 801, PieceModeKey = 1,
                PieceDate = DateTime.Today, PieceRef = "R", PieceLbl = "CMD-701", ProdKey = 901, ProdTvaKey = 3, PieceDetQte = 2.0,
                ColisOrigKey = 0, PieceDetQteColis = 0.0, PieceDetPu = 250m } });
            Put(ftp, "h" + Constants.extHis, new[] { new { tierskey = 801, produitkey = 901, lastprice = 240m, lastqte = 2.0, lastdate = "" } });   // an empty last date
            var import = Path.Combine(ftp.Root, "import");
            var log = new StringWriter();
            Console.SetOut(log);

            // Pressed on the first dashboard, which was made before the double was registered.
            run.Press(run.Vm<DashboardPageViewModel>().ReceiveDataCommand);
            Assert.Contains(Constants.InvalidLicense, log.ToString());
            // The refused receive leaves all six files on the server.
            Assert.Equal(6, Directory.GetFiles(import).Length);

            var dash = LicensedDashboard(run);
            // Counts the import alerts printed so far; splitting on the alert text gives one more
            // piece than there are occurrences, so 1 means one finished receive.
            int Received() => log.ToString().Split("[alert] " + Constants.TitleImport).Length - 1;
            run.Press(dash.ReceiveDataCommand);
            Until(run, () => Received() == 1);
            // With MoveImportedData on, every file read leaves the import folder, and on failure
            // the captured log becomes the message.
            Assert.True(Directory.GetFiles(import).Length == 0, log.ToString());
            // The receive updates the records and keeps the settings: the FTP settings are still set, and a second
            // receive finds the server.
            var settings = run.Resolve<Qualatra.Core.IAppSettings>();
            // Reloading from storage shows what was kept, not just what this instance still holds.
            settings.LoadAllSettings();
            Assert.Equal((Constants.DataStorageFtp, ftp.Host, LocalFtp.User), (settings.DataStorage, settings.Server, settings.UserName));
            // A further customer file proves that a second receive still reaches the server.
            Put(ftp, "t3" + Constants.extTiers, new[] { new { origkey = 803, code = "CLI-3", nom = "Est", type = 1 } });
            run.Press(dash.ReceiveDataCommand);
            Until(run, () => Received() == 2);
            Assert.Empty(Directory.GetFiles(import));
            var prods = (ProduitsListingPageViewModel)Open(run, "ProduitsListingPage");
            // The product's sale price comes from the pv1 field of its row.
            Assert.Contains(prods.Items, p => p.Code == "PRD-1" && p.PrixVente1 == 250m);
            var db = run.Resolve<IDataService>();
            Assert.Contains(db.GetAll<Tiers>(), t => t.Code == "CLI-1" && t.Nom == "Epicerie Nord");
            Assert.Contains(db.GetAll<Tiers>(), t => t.Code == "CLI-3");
            var order = Assert.Single(db.GetAll<Piece>(), p => p.Label == "CMD-701");
            // The order total is its single line: 2 units at 250 make 500.
            Assert.Equal(500m, order.TotalHt);
            // The history row with an empty last date still imports.
            Assert.Contains(db.GetAll<HistoPrice>(), h => h.TiersKey == 801 && h.ProduitKey == 901 && h.LastPrice == 240m);

            // Updating products alone imports the products and leaves the customers.
            Put(ftp, "p2" + Constants.extProd, new[] { new { origkey = 902, code = "PRD-2", design = "Sucre", tvaOrigKey = 3 } });
            Put(ftp, "t2" + Constants.extTiers, new[] { new { origkey = 802, code = "CLI-2", nom = "Sud", type = 1 } });
            // Updating from the product list imports the product file only, so CLI-2 stays out of
            // the database.
            run.Press(prods.UpdateProdListCommand);
            Until(run, () => Received() == 3);
            Assert.Contains(db.GetAll<Produit>(), p => p.Code == "PRD-2");
            Assert.DoesNotContain(db.GetAll<Tiers>(), t => t.Code == "CLI-2");
        }

        [Fact]
        public void AFailedLoadingFileIsReportedWhenAnotherOneImports()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            UseFtp(run, ftp);
            // The dashboard is made behind the double before the loop, so both passes use it.
            var dash = LicensedDashboard(run);
            var log = new StringWriter();
            Console.SetOut(log);
            // Builds one loading row whose id and product key are both the given product: 999
            // matches no imported product, while 901 matches the one in the product file.
            object Loading(int prod) => new[] { new { ChgOrigKey = prod, ChgRef = "R", ChgDate = DateTime.Today, ChgLbl = "CHG-" + prod, ProdKey = prod, ChgQte = 1.0, IsChrg = 1 } };
            // The files are read in the folder's order: the unknown product goes in file a, then in file b, so one of the
            // two receives reads it before the good file, whatever that order is.
            foreach (var unknownInA in new[] { true, false })
            {
                // Clears whatever the previous pass left, so each pass reads only its own files.
                foreach (var f in Directory.GetFiles(Path.Combine(ftp.Root, "import"))) File.Delete(f);
                Put(ftp, "p" + Constants.extProd, new[] { new { origkey = 901, code = "PRD-1", design = "Huile", tvaOrigKey = 3 } });
                Put(ftp, "a" + Constants.extChrg2, Loading(unknownInA ? 999 : 901));
                Put(ftp, "b" + Constants.extChrg2, Loading(unknownInA ? 901 : 999));
                // Records the log length before this pass, so Shown returns only what the pass
                // prints.
                var before = log.ToString().Length;
                string Shown() => log.ToString().Substring(before);
                run.Press(dash.ReceiveDataCommand);
                Until(run, () => Shown().Contains("[alert] " + Constants.TitleImport));
                // In either order, the missing product must be reported, even though the other
                // file imports.
                Assert.Contains(Constants.ChargementProdsNotFound, Shown());
            }
        }

        [Fact]
        public void AConfigPickedFromTheListIsApplied()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            UseFtp(run, ftp);
            // This folder matches the RemoteDirectoryConfigsPath that UseFtp set.
            var configs = Directory.CreateDirectory(Path.Combine(ftp.Root, "cfg", "configs")).FullName;
            File.WriteAllText(Path.Combine(configs, "acme" + Constants.ConfigFilenameExt), Newtonsoft.Json.JsonConvert.SerializeObject(
                new { RaisonSociale = "ACME Distribution", VendeurNom = "Karim", RemoteDirectoryImportPath = "/acme/in", RemoteDirectoryExportPath = "/acme/out" }));
            PassedLicence.BehindTheCheck(run);
            var dashboard = (DashboardPageViewModel)run.Page.BindingContext;
            // Opens the config list, which is filled in the background, hence the wait below.
            run.Press(dashboard.ImportParamsCommand);
            var list = Assert.IsType<ConfigsLstPageViewModel>(run.Page.BindingContext);
            Until(run, () => list.Configs.Any());
            var item = Assert.Single(list.Configs);
            // Picking the only config applies it, also in the background, so the test waits for
            // the company name.
            run.Press(list.SelectConfigCommand, item);
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            Until(run, () => s.RaisonSociale == "ACME Distribution");
            Assert.Equal("ACME Distribution", s.RaisonSociale);
            // The remote folders from the config replace the ones UseFtp set.
            Assert.Equal(("/acme/in", "/acme/out"), (s.RemoteDirectoryImportPath, s.RemoteDirectoryExportPath));
            Until(run, () => dashboard.VendeurName == "Karim");
            Assert.Equal("Karim", dashboard.VendeurName);
        }
    }
}
