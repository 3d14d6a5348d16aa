using System.Linq;
using Prism.Ioc;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Security;
using Qualatra.Core.Services.Data;
using Qualatra.Host;
using Qualatra.ViewModels;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class InventoryTests
    {
        static T Vm<T>(AppRun run) => Assert.IsType<T>(run.Page.BindingContext);

        // The back button, as Prism handles it on a device: back through the page's navigation service.
        static void Back(AppRun run) => run.Run(() => ((Prism.Navigation.INavigationService)typeof(Qualatra.Infrastructure.ViewModels.NavigationViewModel)
            .GetField("NavigationService", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(run.Page.BindingContext)).GoBackAsync());

        [Fact]
        public void CountByCodePadImportAndCancelAll()
        {
            var run = new AppRun();
            ((IContainerRegistry)run.App.Container).RegisterInstance<ILicenseManager>(new OpenLicence());
            var db = run.Resolve<IDataService>();
            db.Add(new Famille { Id = 1, Label = "F1" });
            db.Add(new Famille { Id = 2, Label = "F2" });
            foreach (var (c, f) in new[] { ("p1", 1), ("p2", 1), ("p3", 2), ("p4", 2) })
                db.Add(new Produit { Code = c, Designation = c, FamKey = f, Dpa = 5, Pmp = 5, Qte = 7 });
            Qualatra.Core.Helpers.AuxHelpers.InitAux(db);
            run.Resolve<IAppSettings>().VendeurId = 1;

            run.Tap(Vm<DashboardPageViewModel>(run).HomePageItems.First(t => (string)t.CommandParameter == Pages.InventairesJournalPage).Command, Pages.InventairesJournalPage);
            var journal = Vm<InventairesJournalPageViewModel>(run);
            run.Tap(journal.AddItemCommand);
            var head = Vm<InventaireEditPageViewModel>(run);
            Headless.Dialogs.Clear();
            run.Tap(head.OnOkCommand);
            Assert.Same(head, run.Page.BindingContext);
            Assert.Contains(Headless.Dialogs, d => d.Contains(InvLabelNotAvailable));
            head.CurrentEntity.Label = "count 1";
            run.Tap(head.OnOkCommand);
            var inv = Assert.Single(journal.Items);

            run.Tap(journal.DisplayDetailInventaireCommand, inv);
            var lines = Vm<InventaireDetailPageViewModel>(run);
            foreach (var c in new[] { "p1", "p1", "p3" })
            {
                lines.Keyword = c;
                run.Tap(lines.QuickAddCommand);
            }
            run.Tap(lines.ShowQtePadCommand, lines.Items.Single(d => d.Produit.Code == "p3"));
            var pad = Vm<PopQtePadPageViewModel>(run);
            pad.Qte = 4;
            run.Tap(pad.OnOkCommand);
            int Pid(string c) => db.Get<Produit>(p => p.Code == c).Single().Id;
            double Qte(string c) => db.Get<InventaireDetail>(d => true).Single(d => d.Produit.Id == Pid(c)).Qte;
            Assert.Equal(2, Qte("p1"));
            Assert.Equal(4, Qte("p3"));

            run.Tap(lines.EditItemCommand, lines.Items.Single(d => d.Produit.Code == "p3"));
            var line = Vm<InventaireDetailLineEditPageViewModel>(run);
            line.CurrentEntity.Qte = 6;
            run.Tap(line.OnOkCommand);
            Assert.Equal(6, Qte("p3"));
            var p1 = lines.Items.Single(d => d.Produit.Code == "p1");
            run.Tap(lines.ChangeStateCommand, p1);
            Assert.NotEqual(p1.Edited, db.GetById<InventaireDetail>(p1.Id).Edited);

            run.Tap(lines.AskForImportParamCommand);
            var import = Vm<PopInventaireImportParamsPageViewModel>(run);
            import.SelectedFamille = import.Familles.Single(f => f.Id == 1);
            run.Tap(import.OnOkCommand);
            Assert.Equal(new[] { "p1", "p2", "p3" }, lines.Items.Select(d => d.Produit.Code).OrderBy(c => c));

            Back(run);
            Assert.Equal(5m * (6 + (decimal)Qte("p2")) /* p1 toggled off */, db.GetById<Inventaire>(inv.Id).Valeur);

            run.Tap(journal.ShowDetailInventaireCommand, inv);
            Assert.Equal(inv.Id, Vm<InventaireShowPageViewModel>(run).CurrentEntity.Id);
            Back(run);
            run.Tap(journal.DisplayDetailInventaireCommand, inv);
            lines = Vm<InventaireDetailPageViewModel>(run);
            run.Tap(lines.CancelAllQtesCommand);
            Assert.All(db.Get<InventaireDetail>(d => true), d => Assert.Equal(0, d.Qte));
        }

        [Fact]
        public void WithoutALicenceNoLineIsAddedAndAnImportKeepsTheCap()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Famille { Id = 1, Label = "F1" });
            for (int i = 0; i < MaxDetInv + 2; i++) db.Add(new Produit { Code = "p" + i, Designation = "p" + i, FamKey = 1 });
            Qualatra.Core.Helpers.AuxHelpers.InitAux(db);
            run.Resolve<IAppSettings>().VendeurId = 1;
            db.Add(new Inventaire { Label = "count" });
            run.Tap(Vm<DashboardPageViewModel>(run).HomePageItems.First(t => (string)t.CommandParameter == Pages.InventairesJournalPage).Command, Pages.InventairesJournalPage);
            var journal = Vm<InventairesJournalPageViewModel>(run);
            run.Tap(journal.DisplayDetailInventaireCommand, journal.Items.Single());
            var lines = Vm<InventaireDetailPageViewModel>(run);
            lines.Keyword = "p0";
            run.Tap(lines.QuickAddCommand);
            Assert.Empty(db.Get<InventaireDetail>(d => true));

            run.Tap(lines.AskForImportParamCommand);
            var import = Vm<PopInventaireImportParamsPageViewModel>(run);
            import.SelectedFamille = import.Familles.Single(f => f.Id == 1);
            run.Tap(import.OnOkCommand);
            Assert.Equal(MaxDetInv, db.Get<InventaireDetail>(d => true).Count());
        }
    }
}
