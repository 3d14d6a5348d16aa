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
        [Fact]
        public void PaymentReceivedLowersTheBalancePrintsSharesAndDeleteRestoresIt()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            var cli = new Tiers { Code = "C1", Nom = "Client 1", Type = (int)TiersTypeEnum.Clis, SoldeInit = 400 };
            db.Add(cli);
            db.Add(new Mode { Id = 1, Label = "cash" });
            Qualatra.Core.Helpers.AuxHelpers.InitAux(db);
            var settings = run.Resolve<IAppSettings>();
            settings.VendeurId = 1;
            settings.PrinterType = (int)PrinterType.FilePrinter;
            settings.DefaultTransactHtmlModelId = "recuhtml";
            run.Run(() => run.Resolve<ISituationService>().SituationCalc(cli.Id));
            decimal Solde() => db.GetById<Tiers>(cli.Id).Solde;
            Assert.Equal(400m, Solde());
            var files = run.Resolve<IFileHelper>();
            Directory.CreateDirectory(files.GetReportsPersoDir());
            File.WriteAllText(Path.Combine(files.GetReportsPersoDir(), "recu" + extJson),
                Newtonsoft.Json.JsonConvert.SerializeObject(new PrintModels { Models = { new PrintModel { Id = "recu", Content = "%rep% %vers%" } } }));
            File.WriteAllText(Path.Combine(files.GetReportsPersoDir(), "recuhtml." + ReportsVarHtmlTransactionExtension), "<p>{{ transact.montant }}</p>");
            run.Run(() => run.Resolve<IPrintReports>().Init());

            var journal = run.Open<TransactionsJournalPageViewModel>(Pages.TransactionsJournalPage);
            run.Tap(journal.AskForTypeTransactionCommand);
            var types = run.Vm<PopTypeTransactionPageViewModel>();
            run.Run(() => types.SelectedTypeTransact = types.TransactsTypes.First(t => t.Id == (int)TransactType.Enc));
            var edit = run.Vm<TransactionEditPageViewModel>();
            edit.KeywordTiers = "C1";
            run.Tap(edit.QuickSelectTiersCommand);
            Assert.Equal(cli.Id, edit.CurrentEntity.Tiers?.Id);
            Headless.Dialogs.Clear();
            edit.CurrentEntity.Montant = 0;
            run.Tap(edit.OnOkCommand);
            Assert.Same(edit, run.Page.BindingContext);
            Assert.NotEmpty(Headless.Dialogs);
            edit.CurrentEntity.Montant = 150;
            run.Tap(edit.OnOkCommand);
            var tr = Assert.Single(journal.Items);
            Assert.Equal(250m, Solde());

            run.Tap(journal.PrintItemCommand, tr);
            var print = run.Vm<PopPrintParamsPageViewModel>();
            print.SelectedModel = print.Models.Single(m => m.Id == "recu");
            run.Tap(print.ReturnPrintParamsCommand);
            Assert.Matches("Client 1 +150", File.ReadAllText(Path.Combine(files.GetExternalPublicAppDir(null), "order.pdf")));
            run.Tap(journal.ShareCommand, tr);
            Assert.True(File.Exists(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Share", "DATA.pdf")));
            run.Tap(journal.ShowItemCommand, tr);
            Assert.Equal(tr.Id, run.Vm<TransactionShowPageViewModel>().CurrentEntity.Id);
            run.Back();

            run.Tap(journal.DeleteItemCommand, tr);
            Assert.Empty(journal.Items);
            Assert.Equal(400m, Solde());
        }
    }
}
