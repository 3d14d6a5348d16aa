/*
 * Prints documents, a product label, a payment and a test page, and inspects the bytes each
 * printer receives. A loopback TCP listener plays a network printer. The file printer writes
 * order.pdf under the data folder, and the Bluetooth printer appends to a file named after the
 * device. Printer choices are made either by setting IAppSettings directly or by typing into the
 * settings page. A model is chosen in the print-options popup unless that popup is turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Services;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services.Data;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class PrintingTests
    {
        /// <summary>A network printer on 127.0.0.1: what one connection sends.</summary>
        static (int port, Task<string> received) Listener()
        {
            // Port 0 lets the system pick a free port, which is read back once the listener has
            // started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Accepts a single connection and reads until the sender closes it, so Result
            // completes only after the whole print job is sent. Latin-1 maps each byte to one
            // char, so control bytes and accented letters compare exactly.
            var received = Task.Run(() => {
                using var client = listener.AcceptTcpClient();
                var ms = new MemoryStream();
                client.GetStream().CopyTo(ms);
                listener.Stop();
                return Encoding.Latin1.GetString(ms.ToArray());
            });
            return (((IPEndPoint)listener.LocalEndpoint).Port, received);
        }

        [Fact]
        public void ADocumentPrintsOnTheNetworkFileAndBluetoothPrinters()
        {
            // This device name reappears below as the name of the Bluetooth output file.
            Environment.SetEnvironmentVariable("QUALATRA_BT_DEVICE", "BT-PRN-7");
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            var tiers = new Tiers { Code = "C-9", Nom = "Épicerie Nord" };
            var db = run.Resolve<IDataService>();
            db.Add(tiers);
            // One line: 2.5 × 200 = 500, so the net of 500 and the quantity 2.5 can both be looked
            // for in the output.
            var piece = new Piece { Tiers = tiers, Type = new PieceType { Id = 2 }, Date = DateTime.Today, Net = 500m,
                Details = new List<PieceDetail> { new PieceDetail { ProduitDesign = "Huile", Qte = 2.5, PuHt = 200m, SousTotalHt = 500m } } };
            db.Add(piece);
            Qualatra.ViewModels.PieceShowPageViewModel show = null;
            // Opens the piece journal, shows the piece and keeps its view model in show for Print
            // and the later checks.
            void Show()
            {
                var journal = (Qualatra.ViewModels.PieceJournalPageViewModel)SynchTests.Open(run, "PieceJournalPage");
                run.Press(journal.ShowItemCommand, journal.Items.Single(p => p.Id == piece.Id));
                show = (Qualatra.ViewModels.PieceShowPageViewModel)run.Page.BindingContext;
            }
            // Presses print, picks the ticket model and, when given, types the copy count before
            // confirming the popup.
            void Print(string copies = null)
            {
                run.Press(show.PrintPieceCommand);
                var options = (Qualatra.ViewModels.PopPrintParamsPageViewModel)run.Page.BindingContext;
                options.SelectedModel = options.Models.Single(m => m.Id == "ticket");
                if (copies != null) run.Run(() => SettingsTests.Type(run.Page, "Copies", copies));
                run.Press(options.ReturnPrintParamsCommand);
            }
            Show();

            // Console output is captured because the missing-address message is expected there.
            var log = new StringWriter();
            Console.SetOut(log);
            s.PrinterType = (int)Constants.PrinterType.NetworkPrinter;
            s.PrinterIpAddress = "";
            Print();
            Assert.Contains(Constants.IpAdrMustSpecified, log.ToString());

            // 2 copies typed in the popup: the receipt twice; accents removed and the quantity whole by default.
            var (port, received) = Listener();
            s.PrinterIpAddress = "127.0.0.1"; s.PrinterPort = port;
            Print("2");
            // With two copies the stream holds the same receipt twice back to back. The first half
            // is taken as one copy, and the next assertion proves the halves match.
            var sent = received.Result.Substring(0, received.Result.Length / 2);
            Assert.Equal(sent + sent, received.Result);
            Assert.StartsWith("\x1B@", sent);
            foreach (var value in new[] { "Epicerie Nord", "Huile", "NET", "500" })
                Assert.Contains(value, sent);
            // With default settings the 2.5 quantity is printed whole, so the three-decimal form
            // must not appear.
            Assert.DoesNotContain("2.500", sent);

            s.PrinterType = (int)Constants.PrinterType.FilePrinter;
            Print();
            // Exactly one order.pdf must exist under the data folder. Its bytes must equal one
            // network copy, since the same ticket goes to a file.
            var file = Directory.GetFiles(run.DataDir, "order.pdf", SearchOption.AllDirectories).Single();
            Assert.Equal(sent, Encoding.Latin1.GetString(File.ReadAllBytes(file)));

            // The printing tab: the Bluetooth printer, the document model, the footers, accents and decimals kept, no print-options
            // popup. A print takes them at once, after a restart too.
            run.Back(); run.Back();
            // Each picker, entry and switch is set through the settings page controls, not
            // IAppSettings, so the page's bindings are exercised.
            SettingsTests.Menu(run, Constants.miSettings);
            var settings = (Qualatra.ViewModels.AdvSettingsPageViewModel)run.Page.BindingContext;
            SettingsTests.Pick(run.Page, "Printer").SelectedIndex = (int)Constants.PrinterType.BluetoothPrinter;
            run.Press(settings.RefreshBluetoothDevicesCommand);
            SettingsTests.All<Xamarin.Forms.Picker>(run.Page).Single(p => p.ItemsSource == settings.Devices).SelectedIndex = 0;
            SettingsTests.Pick(run.Page, "SelectedPieceModel").SelectedItem = settings.PiecePrintModels.Single(m => m.Id == "ticket");
            run.Run(() =>
            {
                foreach (var (footer, text) in new[] { ("Footer1", "Merci"), ("Footer2", "À bientôt"), ("Footer3", "Au revoir") }) SettingsTests.Type(run.Page, footer, text);
                foreach (var (label, on) in new[] { ("RemoveDiacritics", false), ("Decimals", true), ("PrintOptions", false) }) SettingsTests.Toggle(run.Page, label).IsToggled = on;
            });
            run.Back();
            Show();
            run.Press(show.PrintPieceCommand);
            // With the print-options popup turned off, printing stays on the show page and prints
            // at once.
            Assert.Same(show, run.Page.BindingContext);
            string Bluetooth() => Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(run.DataDir, "bluetooth", "BT-PRN-7.bin")));
            var printed = Bluetooth();
            // Accents and the three-decimal quantity are now kept, and all three footers appear.
            foreach (var value in new[] { "Épicerie Nord", "2.500", "Merci", "À bientôt", "Au revoir" })
                Assert.Contains(value, printed);
            // A new AppRun on the same data folder acts as a restart. The settings must persist,
            // and the output file now holds the earlier print plus this one.
            run = new AppRun(run.DataDir);
            Show();
            run.Press(show.PrintPieceCommand);
            Assert.Same(show, run.Page.BindingContext);
            Assert.Equal(printed + printed, Bluetooth());
        }

        [Fact]
        public void ASupplierReceptionPrintsAndSharesItsNewBalance()
        {
            // A supplier with no opening balance, a reception of 1000 paid 400: balance -600, old 0, new -1000.
            var run = DocumentTests.Behind();
            var db = run.Resolve<IDataService>();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            var frn = new Tiers { Code = "F1", Nom = "Fournisseur", Type = (int)Constants.TiersTypeEnum.Frns };
            db.Add(frn);
            // A reception for the supplier, net 1000 with 400 paid.
            db.Add(new Piece { Tiers = frn, Type = db.GetById<PieceType>((int)Constants.EnumPieceType.Reception), Date = DateTime.Today, Net = 1000m, Versement = 400m });
            // Recomputes every balance so the supplier's Solde reflects the reception: 400 − 1000
            // = −600.
            run.Run(() => run.Resolve<ISituationService>().SituationCalcAll());
            Assert.Equal(-600m, db.GetById<Tiers>(frn.Id).Solde);
            var dir = Directory.CreateDirectory(run.Resolve<IFileHelper>().GetReportsPersoDir()).FullName;
            // A custom HTML model that prints only the global balance. Init is run next so the
            // print reports pick it up before it is made the default.
            File.WriteAllText(Path.Combine(dir, "h" + Constants.ReportsVarHtmlPieceExtension), "<p>{{ solde_infos.solde_global }}</p>");
            run.Run(() => run.Resolve<IPrintReports>().Init());
            s.DefaultPieceHtmlModelId = "h" + Constants.ReportsVarHtmlPieceExtension;
            s.PrinterType = (int)Constants.PrinterType.FilePrinter;

            var journal = (Qualatra.ViewModels.PieceJournalPageViewModel)SynchTests.Open(run, "PieceJournalPage");
            // Sharing produces Share/DATA.pdf asynchronously, hence the wait for the file.
            run.Press(journal.ShareCommand, journal.Items.Single());
            var pdf = Path.Combine(run.DataDir, "Share", "DATA.pdf");
            SynchTests.Until(run, () => File.Exists(pdf));
            Assert.Contains("(-1000)", File.ReadAllText(pdf));

            run.Press(journal.ShowItemCommand, journal.Items.Single());
            var show = (Qualatra.ViewModels.PieceShowPageViewModel)run.Page.BindingContext;
            run.Press(show.PrintPieceCommand);
            var options = (Qualatra.ViewModels.PopPrintParamsPageViewModel)run.Page.BindingContext;
            options.SelectedModel = options.Models.Single(m => m.Id == "recu");   // prints the old and the new balance
            run.Press(options.ReturnPrintParamsCommand);
            var printed = File.ReadAllText(Directory.GetFiles(run.DataDir, "order.pdf", SearchOption.AllDirectories).Single());
            // The amount is formatted by DecimalToText and escaped, because its minus sign or
            // separator could otherwise act as regex syntax. One or more spaces may follow
            // NOUVEAU.
            Assert.Matches("NOUVEAU +" + System.Text.RegularExpressions.Regex.Escape(Utils.DecimalToText(-1000m)), printed);
        }

        [Fact]
        public void TheTestPrintReachesTheChosenPrinter()
        {
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            var (port, received) = Listener();
            // Company name and second footer are set before the settings page opens, and the test
            // print must carry both.
            s.RaisonSociale = "ACME"; s.Footer2 = "A bientot";
            SettingsTests.Menu(run, Constants.miSettings);
            SettingsTests.Pick(run.Page, "Printer").SelectedIndex = (int)Constants.PrinterType.NetworkPrinter;
            SettingsTests.Type(run.Page, "IP", "127.0.0.1");
            SettingsTests.Type(run.Page, "Port", port.ToString());
            run.Press(((Qualatra.ViewModels.AdvSettingsPageViewModel)run.Page.BindingContext).PrintTestTextCommand);
            // Result blocks until the printer connection closes, so the whole test page has been
            // sent.
            Assert.Contains("ACME", received.Result);
            Assert.Contains("A bientot", received.Result);
        }

        [Fact]
        public void AProductLabelPrintsFromTheProductSheet()
        {
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            var prod = new Produit { Code = "PRD-4", Designation = "Sucre", CodeBarre = "6130000000047", PrixVente1 = 95m };
            run.Resolve<IDataService>().Add(prod);
            var (port, received) = Listener();
            s.PrinterType = (int)Constants.PrinterType.NetworkPrinter;
            s.PrinterIpAddress = "127.0.0.1"; s.PrinterPort = port;
            var list = (Qualatra.ViewModels.ProduitsListingPageViewModel)SynchTests.Open(run, "ProduitsListingPage");
            run.Press(list.ShowInfosProduitsCommand, list.Items.Single());
            var sheet = (Qualatra.ViewModels.ProduitInfosPageViewModel)run.Page.BindingContext;
            // The label print goes through the same popup, where the etiquette model is picked.
            run.Press(sheet.PrintLabelCommand);
            var options = (Qualatra.ViewModels.PopPrintParamsPageViewModel)run.Page.BindingContext;
            options.SelectedModel = options.Models.Single(m => m.Id == "etiquette");
            run.Press(options.ReturnPrintParamsCommand);
            // The bar code must appear inside its control bytes, ended by a zero byte, next to the
            // name, the code and the price.
            foreach (var value in new[] { "Sucre", "PRD-4", "\u001D\u006B\u00026130000000047\0", "95" })
                Assert.Contains(value, received.Result);
        }

        [Fact]
        public void CustomModelsAndTheLogoComeFromTheHeadOfficeServer()
        {
            using var ftp = new LocalFtp();
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            // Storage is switched to FTP and pointed at the local server, with reports read from
            // /reports.
            s.DataStorage = Constants.DataStorageFtp; s.Server = ftp.Host; s.UserName = LocalFtp.User; s.Password = LocalFtp.Password;
            s.Timeout = 5000; s.RemoteDirectoryReportsPath = "/reports";
            // A reports file holding one model with id perso. Once it is imported, the model list
            // must offer it alongside the built-in ticket.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(ftp.Root, "reports")).FullName, "perso" + Constants.extJson),
                "{\"Variables\":[],\"Labels\":[],\"Models\":[{\"Id\":\"perso\",\"Target\":\"\",\"Description\":\"Perso\",\"Content\":\"%rep%\"}]}");
            SettingsTests.Menu(run, Constants.miSettings);
            var vm = (Qualatra.ViewModels.AdvSettingsPageViewModel)run.Page.BindingContext;
            run.Press(vm.ImportReportsCommand);
            // Import runs in the background, so the loop is pumped until the model shows up.
            SynchTests.Until(run, () => vm.PiecePrintModels.Any(m => m.Id == "perso"));
            Assert.Contains(vm.PiecePrintModels, m => m.Id == "perso");
            Assert.Contains(vm.PiecePrintModels, m => m.Id == "ticket");

            File.WriteAllText(Path.Combine(ftp.Root, "reports", "logo.png"), "logo");
            run.Press(vm.ImportLogoCommand);
            // The logo must land at LogoFullPath with the server file's content, and deleting it
            // removes that local file.
            SynchTests.Until(run, () => File.Exists(vm.LogoFullPath) && File.ReadAllText(vm.LogoFullPath) == "logo");
            Assert.Equal("logo", File.ReadAllText(vm.LogoFullPath));
            run.Press(vm.DeleteLogoCommand);
            Assert.False(File.Exists(vm.LogoFullPath));
        }

        [Fact]
        public void APaymentPrintsFromItsJournal()
        {
            var run = new AppRun();
            var s = run.Resolve<Qualatra.Core.IAppSettings>();
            var pay = new Transact { Description = "Reglement facture 12", Montant = 80m, Type = 1, Date = DateTime.Today };
            run.Resolve<IDataService>().Add(pay);
            var (port, received) = Listener();
            s.PrinterType = (int)Constants.PrinterType.NetworkPrinter;
            s.PrinterIpAddress = "127.0.0.1"; s.PrinterPort = port;
            var journal = (Qualatra.ViewModels.TransactionsJournalPageViewModel)SynchTests.Open(run, "TransactionsJournalPage");
            // The payment is selected first and then passed to the print command as its parameter.
            run.Run(() => journal.SelectedEntity = journal.Items.Single());
            run.Press(journal.PrintItemCommand, journal.SelectedEntity);
            var options = (Qualatra.ViewModels.PopPrintParamsPageViewModel)run.Page.BindingContext;
            options.SelectedModel = options.Models.Single(m => m.Id == "recu");
            run.Press(options.ReturnPrintParamsCommand);
            Assert.Contains("Reglement facture 12", received.Result);
        }
    }
}
