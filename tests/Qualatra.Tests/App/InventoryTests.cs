/*
 * Drives inventory counts through the journal, a count's lines and the import popup. Start seeds
 * two families, a sub-family under F1 and a number of products spread over both families, each
 * with a cost of 5 and 7 in stock, then opens the inventory journal. Display passes a count to the
 * line view through the journal's SelectedEntity. The tests count lines by code, pad and line
 * editor, import a family, check the stored value, send the count over a local FTP, and check the
 * line cap that applies without a licence.
 */
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Services.Data;
using Qualatra.Host;
using Qualatra.ViewModels;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    /// <summary>
    /// Shares the non-parallel app collection, because AppRun sets a process-wide environment
    /// variable.
    /// </summary>
    [Collection("app")]
    public class InventoryTests
    {
        static (AppRun, IDataService, InventairesJournalPageViewModel) Start(bool licence, int products)
        {
            var run = new AppRun();
            if (licence) PassedLicence.BehindTheCheck(run);
            var db = run.Resolve<IDataService>();
            db.Add(new Famille { Id = 1, Label = "F1" });
            db.Add(new Famille { Id = 2, Label = "F2" });
            db.Add(new SousFamille { Id = 5, Label = "S1", ParentId = 1 });
            // FamKey i % 2 + 1 puts odd products in family 2 and even ones in family 1: p1 and p3
            // go to F2, p2 and p4 to F1.
            for (int i = 1; i <= products; i++) db.Add(new Produit { Code = "p" + i, Designation = "p" + i, FamKey = i % 2 + 1, Dpa = 5, Pmp = 5, Qte = 7 });
            Qualatra.Core.Helpers.AuxHelpers.InitAux(db);
            run.Resolve<IAppSettings>().VendeurId = 1;
            return (run, db, run.Open<InventairesJournalPageViewModel>(Pages.InventairesJournalPage));
        }

        /// <summary>
        /// Opens the import popup, picks the family with the given id, and confirms.
        /// </summary>
        static void Import(AppRun run, InventaireDetailPageViewModel lines, int famille)
        {
            run.Press(lines.AskForImportParamCommand);
            var import = run.Vm<PopInventaireImportParamsPageViewModel>();
            import.SelectedFamille = import.Familles.Single(f => f.Id == famille);
            run.Press(import.OnOkCommand);
        }

        /// <summary>The inventory picked in the journal, then its lines opened from the toolbar.</summary>
        static void Display(AppRun run, InventairesJournalPageViewModel journal, Inventaire inv)
        {
            // The journal's command takes no parameter and works on the selected entity, so the
            // selection must be set first.
            journal.SelectedEntity = inv;
            run.Press(journal.DisplayDetailInventaireCommand);
        }

        [Fact]
        public void CountByCodePadLineEditImportTotalAndCancelAll()
        {
            var (run, db, journal) = Start(true, 4);
            run.Press(journal.AddItemCommand);
            var head = run.Vm<InventaireEditPageViewModel>();
            Headless.Dialogs.Clear();
            // A label of only a space is refused with its message.
            head.CurrentEntity.Label = " ";
            run.Press(head.OnOkCommand);
            Assert.Contains(Headless.Dialogs, d => d.Contains(InvLabelNotAvailable));
            head.CurrentEntity.Label = "count 1";
            run.Press(head.OnOkCommand);
            var inv = Assert.Single(journal.Items);

            Display(run, journal, inv);
            var lines = run.Vm<InventaireDetailPageViewModel>();
            // p1 is entered twice, giving quantity 2, and p2 once.
            foreach (var c in new[] { "p1", "p1", "p2" })
            {
                lines.Keyword = c;
                run.Press(lines.QuickAddCommand);
            }
            InventaireDetail Line(string c) => lines.Items.Single(d => d.Produit.Code == c);
            run.Press(lines.ShowQtePadCommand, Line("p2"));
            var pad = run.Vm<PopQtePadPageViewModel>();
            pad.Qte = 4;
            // The pad sets p2 to 4.
            run.Press(pad.OnOkCommand);
            Assert.Equal(new[] { 2.0, 4.0 }, new[] { Line("p1").Qte, Line("p2").Qte });
            run.Press(lines.EditItemCommand, Line("p2"));
            var line = run.Vm<InventaireDetailLineEditPageViewModel>();
            line.CurrentEntity.Qte = 6;
            // The line editor then sets p2 to 6.
            run.Press(line.OnOkCommand);
            Assert.Equal(6, Line("p2").Qte);
            var p1 = Line("p1");
            run.Press(lines.ChangeStateCommand, p1);
            // Changing the state flips p1's Edited flag.
            Assert.NotEqual(p1.Edited, Line("p1").Edited);
            // A sub-family of F1 picked, then F2: the import is all of F2, not F2 within that sub-family.
            run.Press(lines.AskForImportParamCommand);
            SettingsTests.Choose(run, "Famille", "F1");
            SettingsTests.Choose(run, "Sous-famille", "S1");
            SettingsTests.Choose(run, "Famille", "F2");
            run.Press(run.Vm<PopInventaireImportParamsPageViewModel>().OnOkCommand);
            // F2 brings in p3; p1 is already listed, and p4 belongs to F1.
            Assert.Equal(new[] { "p1", "p2", "p3" }, lines.Items.Select(d => d.Produit.Code).OrderBy(c => c));

            run.Back();
            Assert.Equal(5m * (6 + 7) /* p2 and the imported p3; p1 toggled off */, db.GetById<Inventaire>(inv.Id).Valeur);
            // The count is sent over a local FTP server, and the test waits until it is marked
            // sent.
            using (var ftp = new LocalFtp())
            {
                SynchTests.UseFtp(run, ftp);
                run.Press(journal.SynchronizeSelectionCommand, inv);
                SynchTests.Until(run, () => db.GetById<Inventaire>(inv.Id).IsSent);
            }
            run.Press(journal.ShowDetailInventaireCommand, inv);
            Assert.Equal(inv.Id, run.Vm<InventaireShowPageViewModel>().CurrentEntity.Id);
            run.Back();
            // Back on the journal, the totals are recounted on the count as stored: it stays sent.
            Assert.True(db.GetById<Inventaire>(inv.Id).IsSent);
            // Three lines, with a value of 5 × (6 + 7) = 65.
            Assert.Equal((3, 5m * 13), (db.GetById<Inventaire>(inv.Id).Items, db.GetById<Inventaire>(inv.Id).Valeur));
            Display(run, journal, inv);
            run.Press(run.Vm<InventaireDetailPageViewModel>().CancelAllQtesCommand);
            // Cancelling all quantities sets every stored line to zero.
            Assert.All(db.Get<InventaireDetail>(d => true), d => Assert.Equal(0, d.Qte));
        }

        [Fact]
        public void WithoutALicenceNoLineIsAddedAndAnImportKeepsTheCap()
        {
            // 2 × MaxDetInv + 4 products place MaxDetInv + 2 of them in F1, two more than the cap.
            var (run, db, journal) = Start(false, 2 * MaxDetInv + 4);
            db.Add(new Inventaire { Label = "count" });
            // The count is added to the database directly, so the journal is reloaded to list it.
            journal.Load();
            Display(run, journal, journal.Items.Single());
            var lines = run.Vm<InventaireDetailPageViewModel>();
            lines.Keyword = "p1";
            run.Press(lines.QuickAddCommand);
            // Without a licence, a quick add stores no line.
            Assert.Empty(db.Get<InventaireDetail>(d => true));
            Import(run, lines, 1);
            // The F1 import stops at MaxDetInv lines.
            Assert.Equal(MaxDetInv, db.Get<InventaireDetail>(d => true).Count());
        }
    }
}
