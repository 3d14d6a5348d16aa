/*
 * Drives the app headlessly through AppRun the way a user taps it. The first test registers a
 * local FTP server and a licence behind the check. It then creates an entry loading (type 13) and
 * then an exit unloading (type 14), going from the journal through the type popup, the edit page
 * and the quantity pad to the show page. For each, it approves, synchronizes and checks the stock,
 * and at the end checks that the journal lists both. The second test shows that without that
 * licence setup the add command never leaves the journal.
 */
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class LoadingTests
    {
        [Fact]
        public void LoadingAndUnloadingApprovedMoveTheStockAndAreListed()
        {
            // The local FTP server is disposed when the test ends, after both documents have been
            // synchronized through it.
            using var ftp = new LocalFtp();
            var run = new AppRun();
            SynchTests.UseFtp(run, ftp);
            PassedLicence.BehindTheCheck(run);
            run.Resolve<Qualatra.Core.IAppSettings>().VendeurId = 1;
            var db = run.Resolve<IDataService>();
            // The two types carry the ids that the loop below selects, with 13 flagged as an entry
            // and 14 as an exit.
            db.Add(new PieceType { Id = 13, IsEntree = true });
            db.Add(new PieceType { Id = 14, IsSortie = true });
            var codes = new[] { "p1", "p2", "p3" };
            foreach (var c in codes) db.Add(new Produit { Code = c, Designation = c, Qte = 10 });
            // Reads the current quantity of p1, p2 and p3 in that order. Single throws if a code
            // is missing or duplicated.
            double[] Stock() => codes.Select(c => db.Get<Produit>(p => p.Code == c).Single().Qte).ToArray();
            var journal = run.Open<ChargementJournalPageViewModel>(Pages.ChargementJournalPage);

            foreach (var type in new[] { 13, 14 })
            {
                run.Press(journal.AddItemCommand);
                var types = run.Vm<PopTypeChargementPageViewModel>();
                run.Run(() => types.SelectedTypeChargement = types.ChargementTypes.First(t => t.Id == type));
                var edit = run.Vm<PieceEditPageViewModel>();
                // Quick-adds p1 with quantity 2, p2 with 3 and p3 with 4, each confirmed on the
                // quantity pad.
                for (int i = 0; i < 3; i++)
                {
                    edit.Keyword = codes[i];
                    run.Press(edit.QuickAddProduitCommand);
                    var pad = run.Vm<PopQtePadPageViewModel>();
                    pad.Qte = i + 2;
                    run.Press(pad.OnOkCommand);
                }
                // After removing p1 and setting p3 to 5 below, the saved lines hold 3 and 5, which
                // the assertion after validation expects.
                run.Press(edit.DeleteItemCommand, edit.CurrentEntity.Details.Single(d => d.ProduitCode == "p1"));   // swiped away
                run.Press(edit.QteChangedCommand, edit.CurrentEntity.Details.Single(d => d.ProduitCode == "p3"));   // the quantity tapped
                var padAgain = run.Vm<PopQtePadPageViewModel>();
                padAgain.Qte = 5;
                run.Press(padAgain.OnOkCommand);
                run.Press(edit.ValidateCommand);                // the saved loading opens in its view
                var show = run.Vm<PieceShowPageViewModel>();
                Assert.Equal(new[] { 3.0, 5.0 }, show.CurrentEntity.Details.Select(d => d.Qte).OrderBy(q => q));
                run.Press(show.ApproveCommand);
                // The entry raises p2 from 10 to 13 and p3 from 10 to 15, while p1 was deleted and
                // stays at 10. The exit then takes 3 and 5 off again, back to 10 each.
                Assert.Equal(type == 13 ? new[] { 10.0, 13.0, 15.0 } : new[] { 10.0, 10.0, 10.0 }, Stock());
                run.Press(show.SynchronizeCommand);             // sent from its view
                // Sending runs in the background, so the loop is pumped until the shown entity is
                // marked sent. The database copy is checked as well.
                SynchTests.Until(run, () => show.CurrentEntity.IsSent);
                Assert.True(db.GetById<Piece>(show.CurrentEntity.Id).IsSent);
                while (run.Page.BindingContext != journal) run.Back();
            }
            Assert.Equal(new[] { 13, 14 }, journal.Items.Select(p => p.Type.Id).OrderBy(t => t));
        }

        [Fact]
        public void WithoutALicenceNoLoadingIsStarted()
        {
            // Without PassedLicence.BehindTheCheck, the add command must not navigate.
            var run = new AppRun();
            var journal = run.Open<ChargementJournalPageViewModel>(Pages.ChargementJournalPage);
            run.Press(journal.AddItemCommand);
            Assert.Same(journal, run.Page.BindingContext);
        }
    }
}
