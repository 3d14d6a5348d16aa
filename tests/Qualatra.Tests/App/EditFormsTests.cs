using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class EditFormsTests
    {
        [Fact]
        public void ALineAPaymentAndAVisitAreSavedByTheSaveButtonOfTheirPage()
        {
            var run = DocumentTests.Behind();
            run.Resolve<IDataService>().Add(new StatutVisite { Label = "done" });
            run.Resolve<IAppSettings>().VendeurId = 1;

            var doc = DocumentTests.NewDocument(run, (int)EnumPieceType.Livraison);
            var tabs = (Xamarin.Forms.TabbedPage)run.Page.Parent;
            var details = tabs.Children.OfType<PieceEditDetailsPage>().Single();
            run.Run(() => { tabs.CurrentPage = details; details.SendAppearing(); });   // the lines tab, shown as a tab renderer does
            doc.Keyword = "P1";
            run.Press(doc.QuickAddProduitCommand);
            run.Press(doc.EditLineCommand, doc.CurrentEntity.Details.Single());
            var line = run.Vm<PieceDetailEditPageViewModel>();
            run.Run(() => line.CurrentEntity.PuHtInit = 80);
            run.Press(line.OnOkCommand);
            Assert.Equal(80m, doc.CurrentEntity.Details.Single().PuHt);
            while (!(run.Page is DashboardPage)) run.Run(() => run.Page.Navigation.PopAsync());

            var payments = run.Open<TransactionsJournalPageViewModel>(Pages.TransactionsJournalPage);
            run.Press(payments.AskForTypeTransactionCommand);
            var types = run.Vm<PopTypeTransactionPageViewModel>();
            run.Run(() => types.SelectedTypeTransact = types.TransactsTypes.First(t => t.Id == (int)TransactType.Enc));
            var payment = run.Vm<TransactionEditPageViewModel>();
            payment.KeywordTiers = "C1";
            run.Press(payment.QuickSelectTiersCommand);
            run.Run(() => payment.CurrentEntity.Montant = 150);
            run.Press(payment.OnOkCommand);
            Assert.Equal(150m, Assert.Single(payments.Items).Montant);
            run.Back();

            var visits = run.Open<VisitesJournalPageViewModel>(Pages.VisitesJournalPage);
            run.Press(visits.AskForTiersTypeCommand);
            var tiersTypes = run.Vm<PopTypeTiersOptionsPageViewModel>();
            run.Run(() => tiersTypes.SelectedTypeTiers = tiersTypes.TypeTiers.First(t => t.Id == (int)TiersTypeEnum.Clis));
            var visit = run.Vm<VisiteEditPageViewModel>();
            visit.KeywordTiers = "C1";
            run.Press(visit.QuickSelectTiersCommand);
            run.Run(() => { visit.SelectecStatus = visit.StatutsVisites.Single(); visit.CurrentEntity.Rmq = "met the buyer"; });
            run.Press(visit.OnOkCommand);
            Assert.Equal("met the buyer", Assert.Single(visits.Items).Rmq);
        }
    }
}
