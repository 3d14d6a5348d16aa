/*
 * Follows a customer receipt from the transactions journal through saving, printing, sharing,
 * read-only viewing and deletion, checking the customer balance at each step. Setup stores two
 * customers on either side of a 1300 maximum, a payment mode, print settings and two print model
 * files, then recomputes balances before the journal opens. NewReceipt is the shared step that
 * opens a receipt form and selects a customer by code. CustomerShown, also used by OrderTests,
 * collects the label texts of every visible customer box on the current page.
 */
using System.IO;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Host;
using Qualatra.ViewModels;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class PaymentTests
    {
        /// <summary>The texts of the customer box (InfosTiersView) of the visible form, when it shows.</summary>
        internal static string[] CustomerShown(AppRun run) => SettingsTests.All<Qualatra.Controls.InfosTiersView>(run.Page)
            .Where(v => v.IsVisible).SelectMany(SettingsTests.All<Xamarin.Forms.Label>).Select(l => l.Text).ToArray();

        [Fact]
        public void ReceiptWithinTheMaximumBalanceIsSavedPrintedSharedAndShownAndDeleteRestoresIt()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            // Client 1 starts at 1200, under the 1300 maximum. Client 2 starts at 1400, already
            // over it.
            var cli = new Tiers { Code = "C1", Nom = "Client 1", Type = (int)TiersTypeEnum.Clis, SoldeInit = 1200, SoldeMax = 1300 };
            var over = new Tiers { Code = "C2", Nom = "Client 2", Type = (int)TiersTypeEnum.Clis, SoldeInit = 1400, SoldeMax = 1300 };
            db.Add(cli);
            db.Add(over);
            db.Add(new Mode { Id = 1, Label = "cash" });
            Qualatra.Core.Helpers.AuxHelpers.InitAux(db);
            var settings = run.Resolve<IAppSettings>();
            settings.VendeurId = 1;
            // The file printer writes order.pdf, which is read back below.
            settings.PrinterType = (int)PrinterType.FilePrinter;
            settings.DefaultTransactHtmlModelId = "recuhtml";
            // Prefills the receipt amount from the customer balance, as the 1400 check shows.
            settings.InitTransactMantantWithSolde = true;
            // Balances are computed from the stored opening balances before any check reads Solde.
            run.Run(() => run.Resolve<ISituationService>().SituationCalcAll());
            decimal Solde() => db.GetById<Tiers>(cli.Id).Solde;
            Assert.Equal(1200m, Solde());
            var files = run.Resolve<IFileHelper>();
            Directory.CreateDirectory(files.GetReportsPersoDir());
            // A model file holding one model, "recu", whose printout is matched below against the
            // customer name and +150.
            File.WriteAllText(Path.Combine(files.GetReportsPersoDir(), "recu" + extJson),
                Newtonsoft.Json.JsonConvert.SerializeObject(new PrintModels { Models = { new PrintModel { Id = "recu", Content = "%rep% %vers%" } } }));
            File.WriteAllText(Path.Combine(files.GetReportsPersoDir(), "recuhtml." + ReportsVarHtmlTransactionExtension), "<p>{{ transact.montant }}</p>");
            // Initialized after both model files exist, so the print step can offer the "recu"
            // model.
            run.Run(() => run.Resolve<IPrintReports>().Init());

            var journal = run.Open<TransactionsJournalPageViewModel>(Pages.TransactionsJournalPage);
            TransactionEditPageViewModel NewReceipt(string code)
            {
                run.Press(journal.AskForTypeTransactionCommand);
                var types = run.Vm<PopTypeTransactionPageViewModel>();
                run.Run(() => types.SelectedTypeTransact = types.TransactsTypes.First(t => t.Id == (int)TransactType.Enc));
                var form = run.Vm<TransactionEditPageViewModel>();
                form.KeywordTiers = code;
                run.Press(form.QuickSelectTiersCommand);
                return form;
            }
            // A receipt that leaves the balance over the maximum (1400 - 50 > 1300) is refused; the form shows the customer
            // and the amount prefilled from the balance.
            var edit = NewReceipt("C2");
            Assert.Contains("Client 2", CustomerShown(run));
            // Reads the amount from the page's own entry, so the prefill is checked as displayed.
            Assert.Equal(1400m, decimal.Parse(SettingsTests.All<Xamarin.Forms.Entry>(run.Page).Single(e => e.Placeholder == "Montant").Text));
            Headless.Dialogs.Clear();
            edit.CurrentEntity.Montant = 50;
            run.Press(edit.OnOkCommand);
            Assert.Same(edit, run.Page.BindingContext);
            Assert.Contains(Headless.Dialogs, d => d.Contains(SoldeMaxDepasse));
            run.Back();

            // One that lowers it within the maximum (1200 - 150) is saved; an amount of 0 is refused.
            edit = NewReceipt("C1");
            Headless.Dialogs.Clear();
            edit.CurrentEntity.Montant = 0;
            run.Press(edit.OnOkCommand);
            Assert.Same(edit, run.Page.BindingContext);
            Assert.NotEmpty(Headless.Dialogs);
            edit.CurrentEntity.Montant = 150;
            run.Press(edit.OnOkCommand);
            var tr = Assert.Single(journal.Items);
            // 1200 − 150 = 1050.
            Assert.Equal(1050m, Solde());

            journal.SelectedEntity = tr;
            run.Press(journal.PrintItemCommand, tr);
            var print = run.Vm<PopPrintParamsPageViewModel>();
            print.SelectedModel = print.Models.Single(m => m.Id == "recu");
            run.Press(print.ReturnPrintParamsCommand);
            // As a regular expression, " +" allows one or more spaces between the name and 150.
            Assert.Matches("Client 1 +150", File.ReadAllText(Path.Combine(files.GetExternalPublicAppDir(null), "order.pdf")));
            run.Press(journal.ShareCommand, tr);
            // Sharing leaves DATA.pdf in the Share folder under the app data directory.
            Assert.True(File.Exists(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Share", "DATA.pdf")));
            run.Resolve<IAppSettings>().AlwaysAskEntityReadOnly = false;
            tr.IsSent = true;   // a sent payment opens read-only, in its view
            run.Press(journal.EditItemCommand, tr);
            Assert.Equal(tr.Id, run.Vm<TransactionShowPageViewModel>().CurrentEntity.Id);
            Assert.Contains(tr.Date.ToString("d"), SettingsTests.All<Xamarin.Forms.Label>(run.Page).Select(l => l.Text));
            run.Back();
            tr.IsSent = false;

            // Deleting the receipt removes it from the journal and returns the balance to 1200.
            run.Press(journal.DeleteItemCommand, tr);
            Assert.Empty(journal.Items);
            Assert.Equal(1200m, Solde());
        }
    }
}
