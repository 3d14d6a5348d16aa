/*
 * Covers two order flows built on the DocumentTests setup. The first turns a stored customer order
 * into a delivery note from the orders journal, then toggles the delivered flag back. The second
 * uses the dashboard quick add to build one delivery note from several selected products, once a
 * customer has been chosen.
 */
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class OrderTests
    {
        [Fact]
        public void TheDeliveryNoteOfAnOrderIsSavedAndTheOrderMarkedDelivered()
        {
            var run = DocumentTests.Behind();
            var ds = run.Resolve<IDataService>();
            var order = DocumentTests.Stored(run, (int)Constants.EnumPieceType.CommandeClient, 0, 2);
            order.IsSynchronized = true;            // orders come from head office
            ds.Update(order);
            var journal = run.Open<CommandsJournalPageViewModel>(Pages.CommandsJournalPage);
            // Creating the delivery note opens the document editor. Validating saves a Livraison
            // piece whose CmdId points at the order and flags the order delivered.
            run.Press(journal.CreateBlCommand, Assert.Single(journal.Items));
            var vm = (PieceEditPageViewModel)run.Page.BindingContext;
            run.Press(vm.ValidateCommand);
            var bl = ds.Get<Piece>(p => p.CmdId == order.Id).Single();
            Assert.Equal((int)Constants.EnumPieceType.Livraison, bl.Type.Id);
            Assert.True(ds.GetById<Piece>(order.Id).IsLivree);
            while (run.Page.BindingContext != journal) run.Back();
            journal.SelectedEntity = journal.Items.Single();                // the row tapped
            run.Press(journal.SetLivStatusCommand);                          // confirmed: back to not delivered
            Assert.False(ds.GetById<Piece>(order.Id).IsLivree);
        }

        [Fact]
        public void QuickAddCreatesOneDocumentWithTheChosenProductsAndNeedsACustomer()
        {
            var run = DocumentTests.Behind();
            var dash = (DashboardPageViewModel)run.Page.BindingContext;
            run.Tap(dash.QuickaddPieceCommand);
            var pop = (PopTypePieceOptionsPageViewModel)run.Page.BindingContext;
            run.Press(pop.OnPickedTypeCommand, pop.PieceTypes.First(t => t.Id == (int)Constants.EnumPieceType.Livraison));
            var qa = Assert.IsType<QuickAddPageViewModel>(Assert.IsType<QuickAddPage>(run.Page).BindingContext);
            void Pad(double qte)
            {
                var pad = (PopQtePadPageViewModel)run.Page.BindingContext;
                pad.Qte = qte;
                run.Press(pad.OnOkCommand);
            }
            // Select all plus one pad entry gives every product a quantity of 2: three selected,
            // three at 2.
            run.Press(qa.SelectionCommand, "true");     // select all, 2 of each
            Pad(2);
            Assert.Equal((3, 3), (qa.SelectedItems, qa.Items.Count(p => p.IsSelected && p.QaQte == 2)));
            // P2 and P3 are reset to 3 and 5, so the saved lines read 2, 3, 5 in code order.
            foreach (var (code, qte) in new[] { ("P2", 3d), ("P3", 5d) })
            {
                run.Press(qa.SetQteCommand, qa.Items.Single(p => p.Code == code));
                Pad(qte);
            }
            run.Press(qa.FastCreatePieceCommand);       // no customer: refused
            Assert.IsType<QuickAddPage>(run.Page);
            // The customer is searched by code C1, and its box then shows on the form.
            qa.KeywordTiers = "C1";
            run.Press(qa.DoSearchTiersCommand);
            Assert.Equal(new[] { "c1 -", "Client" }, PaymentTests.CustomerShown(run));   // the customer chosen shows
            run.Press(qa.FastCreatePieceCommand);
            var vm = (PieceEditPageViewModel)run.Page.BindingContext;
            run.Press(vm.ValidateCommand);
            // The document is reloaded with its related entities, so the quantities and the
            // customer name come from storage, not from the form.
            var saved = run.Resolve<IPieceDataService>().GetPieceWithRelatedEntities(vm.CurrentEntity.Id);
            Assert.Equal(new[] { 2d, 3d, 5d }, saved.Details.OrderBy(d => d.ProduitCode).Select(d => d.Qte));
            Assert.Equal("Client", saved.Tiers.Nom);
        }
    }
}
