using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Security;
using Qualatra.Host;
using Qualatra.Tests.Core;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class DocumentTests
    {
        // Behind the licence check: the class under test gets its own licence double.
        internal static AppRun Behind(bool licensed = true)
        {
            var run = new AppRun();
            if (licensed) ((IContainerRegistry)run.App.Container).RegisterInstance(Fake.Of<ILicenseManager>((m, a) =>
                m.Name == "IsLicValid" ? Task.FromResult(true) : m.Name == "CanAccess" ? Task.FromResult(new OperationResults()) : null));
            run.Resolve<IDatabaseManager>().InitPieceType();
            var ds = run.Resolve<IDataService>();
            ds.Add(new Taxe { Id = 1, Taux = 19 });
            ds.Add(new Mode { Id = 1, Label = "cash", CalcTimbre = true });
            ds.Add(new Tiers { Nom = "Client", Code = "c1", Type = (int)Constants.TiersTypeEnum.Clis, TarifId = 1 });
            foreach (var (code, price) in new[] { ("P1", 100m), ("P2", 50m), ("P3", 10m) })
                ds.Add(new Produit { Code = code, Designation = code, PrixVente1 = price, TaxeId = 1, Qte = 100 });
            var s = run.Resolve<IAppSettings>();
            s.TauxTimbre = 1; s.MaxValueTimbre = 2500; s.PieceDisplayQtePadAfterInsert = false;
            run.Resolve<IPrefsService>().SetBool(Constants.PermCanCreateStockPieces, true);
            AuxHelpers.InitAux(ds);
            return run;
        }

        internal static PieceEditPageViewModel NewDocument(AppRun run, int type)
        {
            var dash = (DashboardPageViewModel)run.Page.BindingContext;
            var tile = dash.HomePageItems.First(t => (string)t.CommandParameter == Pages.PieceJournalPage);
            run.Tap(tile.Command, tile.CommandParameter);
            run.Tap(((PieceJournalPageViewModel)run.Page.BindingContext).AskForPieceTypeCommand);
            var pop = (PopTypePieceOptionsPageViewModel)run.Page.BindingContext;
            run.Tap(pop.OnPickedTypeCommand, pop.PieceTypes.First(t => t.Id == type));
            return run.Page.BindingContext as PieceEditPageViewModel;
        }

        [Fact]
        public void TheLicenceCheckRefusesANewDocument()
        {
            var run = Behind(licensed: false);
            Assert.Null(NewDocument(run, (int)Constants.EnumPieceType.Livraison));
            Assert.IsType<PieceJournalPage>(run.Page);
        }

        [Fact]
        public void CreateADeliveryNoteWithThreeLinesAPriceChangeAndAPartialPayment()
        {
            var run = Behind();
            var vm = NewDocument(run, (int)Constants.EnumPieceType.Livraison);
            Headless.Dialogs.Clear();
            run.Tap(vm.ValidateCommand);   // no customer yet: refused with its message
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.Validation));
            Assert.Equal(0, vm.CurrentEntity.Id);

            vm.KeywordTiers = "C1";
            run.Tap(vm.QuickSelectTiersCommand);                // customer by code
            vm.Keyword = "P1";
            run.Tap(vm.QuickAddProduitCommand);                 // by code
            vm.Keyword = null;
            run.Tap(vm.OpenProduitFinderCommand);               // by the finder
            var finder = (ProduitFinderPageViewModel)run.Page.BindingContext;
            run.Tap(finder.SelectEntityCommand, finder.Items.First(p => p.Code == "P2").Id);
            run.Resolve<IAppSettings>().PieceDisplayQtePadAfterInsert = true;
            vm.Keyword = "P3";
            run.Tap(vm.QuickAddProduitCommand);                 // then the quantity pad
            var pad = (PopQtePadPageViewModel)run.Page.BindingContext;
            pad.Qte = 4;
            run.Tap(pad.OnOkCommand);

            run.Tap(vm.EditLineCommand, vm.CurrentEntity.Details.Single(d => d.ProduitCode == "P1"));
            var line = (PieceDetailEditPageViewModel)run.Page.BindingContext;
            line.CurrentEntity.PuHtInit = 80;
            run.Tap(line.OnOkCommand);

            run.Tap(vm.ShowVersementCommand);
            var pay = (PopPieceExtraInfosPageViewModel)run.Page.BindingContext;
            pay.Versement = 100;
            run.Tap(pay.OkCommand);

            run.Tap(vm.ValidateCommand);
            Assert.IsType<PieceShowPage>(run.Page);
            var saved = run.Resolve<IPieceDataService>().GetPieceWithRelatedEntities(vm.CurrentEntity.Id);
            // (80 + 50 + 4 * 10) * 1.19 = 202.30 TTC; stamp 1 % rounded: 2; net 204.30; paid 100.
            Assert.Equal(3, saved.Details.Count);
            Assert.Equal(202.30m, saved.TotalTtc);
            Assert.Equal(2m, saved.Timbre);
            Assert.Equal(104.30m, saved.Reste);
        }
    
        internal static Piece Stored(AppRun run, int type, int daysAgo, double qte)
        {
            var ds = run.Resolve<IDataService>();
            var prod = ds.Get<Produit>(p => p.Code == "P1").Single();
            var piece = new Piece
            {
                Date = System.DateTime.Today.AddDays(-daysAgo), Type = ds.GetById<PieceType>(type), Tiers = ds.GetAll<Tiers>().Single(),
                ModePaiement = ds.GetById<Mode>(1), Net = 119m * (decimal)qte, TotalTtc = 119m * (decimal)qte,
                Details = new System.Collections.Generic.List<PieceDetail> { new PieceDetail { ProduitId = prod.Id, ProduitCode = "P1", Qte = qte, PuHt = 100 } }
            };
            piece.Id = ds.Add(piece);
            return piece;
        }

        static PieceJournalPageViewModel Journal(AppRun run)
        {
            var tile = ((DashboardPageViewModel)run.Page.BindingContext).HomePageItems.First(t => (string)t.CommandParameter == Pages.PieceJournalPage);
            run.Tap(tile.Command, tile.CommandParameter);
            return (PieceJournalPageViewModel)run.Page.BindingContext;
        }

        [Fact]
        public void TheJournalFiltersByTypeAndPeriodAndDeletes()
        {
            var run = Behind();
            var recent = Stored(run, 6, 1, 1);
            Stored(run, 6, 40, 1);
            Stored(run, 2, 1, 1);
            var journal = Journal(run);
            Assert.Equal(3, journal.Items.Count);
            run.Tap(journal.DisplayFilersCommand);
            var filters = (PopFiltersPageViewModel)run.Page.BindingContext;
            filters.SelectedTypePiece = filters.PieceTypes.Single(t => t.Id == 6);
            filters.IsStartDateUsed = true;
            filters.StartDateTime = System.DateTime.Today.AddDays(-7);
            run.Tap(filters.ApplyCommand);
            Assert.Equal(recent.Id, Assert.Single(journal.Items).Id);
            run.Tap(journal.DeleteItemCommand, journal.Items[0]);
            Assert.Empty(journal.Items);
            Assert.Null(run.Resolve<IDataService>().GetById<Piece>(recent.Id));
        }

        [Fact]
        public void TheShowPageDisplaysADocumentAndApprovingMovesTheStock()
        {
            var run = Behind();
            var piece = Stored(run, 6, 0, 3);
            var journal = Journal(run);
            var dir = System.IO.Directory.CreateDirectory(run.Resolve<IFileHelper>().GetReportsPersoDir()).FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "h" + Constants.ReportsVarHtmlPieceExtension), "<p>{{ piece.tiers.nom }}</p>");
            run.Run(() => run.Resolve<IPrintReports>().Init());
            run.Resolve<IAppSettings>().DefaultPieceHtmlModelId = "h" + Constants.ReportsVarHtmlPieceExtension;
            run.Tap(journal.ShareCommand, journal.Items.Single());   // the HTML receipt, as a PDF, reaches the share sheet
            var pdf = System.IO.Path.Combine(run.DataDir, "Share", "DATA.pdf");
            SynchTests.Until(run, () => System.IO.File.Exists(pdf));
            Assert.Contains("(Client)", System.IO.File.ReadAllText(pdf));
            run.Tap(journal.ShowItemCommand, journal.Items.Single());
            var show = Assert.IsType<PieceShowPageViewModel>(Assert.IsType<PieceShowPage>(run.Page).BindingContext);
            Assert.Equal(357m, show.CurrentEntity.Net);
            Assert.Equal("P1", show.CurrentEntity.Details.Single().ProduitCode);
            run.Tap(show.ApproveCommand);
            Assert.True(show.CurrentEntity.IsApproved);
            Assert.Equal(97, run.Resolve<IDataService>().Get<Produit>(p => p.Code == "P1").Single().Qte);
        }
    
        [Fact]
        public void CloneAndTransformOpenTheEditorOnACopy()
        {
            var run = Behind();
            var order = Stored(run, (int)Constants.EnumPieceType.CommandeClient, 0, 2);
            var journal = Journal(run);
            run.Tap(journal.ClonePieceCommand, journal.Items.Single());
            var clone = Assert.IsType<PieceEditPageViewModel>(run.Page.BindingContext);
            Assert.Equal((order.Type.Id, 2d, 0), (clone.CurrentEntity.Type.Id, clone.CurrentEntity.Details.Single().Qte, clone.CurrentEntity.Id));
            run.Run(() => run.Page.Navigation.PopAsync());
            run.Tap(journal.TransformToBlCommand, journal.Items.Single());
            var bl = Assert.IsType<PieceEditPageViewModel>(run.Page.BindingContext);
            Assert.Equal(((int)Constants.EnumPieceType.Livraison, order.Id), (bl.CurrentEntity.Type.Id, bl.CurrentEntity.CmdId));
        }
    }
}
