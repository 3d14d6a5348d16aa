/*
 * Drives the app's documents end to end, from the journal to the editor, its popups, validation,
 * printing and approval. Behind starts a fresh app and seeds one 19 % tax, one payment mode, one
 * customer and three products with 100 in stock, and optionally registers a licence double.
 * NewDocument and Tab reach the editor the way a user does. Stored writes finished documents
 * straight to the database for the journal tests. Each step presses a command, reads the next view
 * model from the visible page's binding context, and checks totals, stock or stored rows.
 */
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
    /// <summary>
    /// Joins the collection that disables parallelization, because AppRun sets the QUALATRA_DATA
    /// environment variable for the whole process.
    /// </summary>
    [Collection("app")]
    public class DocumentTests
    {
        // Behind the licence check: the class under test gets its own licence double.
        internal static AppRun Behind(bool licensed = true)
        {
            var run = new AppRun();
            // The double answers only IsLicValid (true) and CanAccess (an empty OperationResults);
            // any other member it is asked for returns null.
            if (licensed) ((IContainerRegistry)run.App.Container).RegisterInstance(Fake.Of<ILicenseManager>((m, a) =>
                m.Name == "IsLicValid" ? Task.FromResult(true) : m.Name == "CanAccess" ? Task.FromResult(new OperationResults()) : null));
            // Piece types must exist before any document is created, since NewDocument picks one
            // by its id.
            run.Resolve<IDatabaseManager>().InitPieceType();
            var ds = run.Resolve<IDataService>();
            // Tax id 1 gives the 1.19 factor behind every TTC figure below; mode 1 has CalcTimbre
            // set, so a stamp is computed on documents paid with it.
            ds.Add(new Taxe { Id = 1, Taux = 19 });
            ds.Add(new Mode { Id = 1, Label = "cash", CalcTimbre = true });
            // The customer's code is "c1", while the tests type "C1" and still find it, and its
            // TarifId is 1.
            ds.Add(new Tiers { Nom = "Client", Code = "c1", Type = (int)Constants.TiersTypeEnum.Clis, TarifId = 1 });
            // Three products at 100, 50 and 10 HT, each with 100 in stock, so stock moves can be
            // read as 100 minus the quantity delivered.
            foreach (var (code, price) in new[] { ("P1", 100m), ("P2", 50m), ("P3", 10m) })
                ds.Add(new Produit { Code = code, Designation = code, PrixVente1 = price, TaxeId = 1, Qte = 100 });
            var s = run.Resolve<IAppSettings>();
            // A stamp rate of 1 % with a 2500 cap; the quantity pad stays off so a quick add
            // inserts quantity 1 directly; seller 1 is set because a document without a seller is
            // refused.
            s.TauxTimbre = 1; s.MaxValueTimbre = 2500; s.PieceDisplayQtePadAfterInsert = false; s.VendeurId = 1;
            run.Resolve<IPrefsService>().SetBool(Constants.PermCanCreateStockPieces, true);
            // Called once every seeded row exists.
            AuxHelpers.InitAux(ds);
            return run;
        }

        /// <summary>
        /// Returns null when the picked type doesn't lead to an editor page (the `as` cast), which
        /// is how the licence test sees the refusal.
        /// </summary>
        internal static PieceEditPageViewModel NewDocument(AppRun run, int type)
        {
            // The journal's type prompt opens a popup whose view model lists the piece types.
            run.Press(run.Open<PieceJournalPageViewModel>(Pages.PieceJournalPage).AskForPieceTypeCommand);
            var pop = (PopTypePieceOptionsPageViewModel)run.Page.BindingContext;
            run.Press(pop.OnPickedTypeCommand, pop.PieceTypes.First(t => t.Id == type));
            return run.Page.BindingContext as PieceEditPageViewModel;
        }

        /// <summary>Taps a tab of the document editor (0 the header, 1 the lines); the tab appears as on a device.</summary>
        internal static void Tab(AppRun run, int index) => run.Run(() =>
        {
            // Each editor tab is a child of a TabbedPage, so the parent of the visible page gives
            // access to the tabs.
            var tabs = (Xamarin.Forms.TabbedPage)run.Page.Parent;
            ((Xamarin.Forms.IPageController)tabs.CurrentPage).SendDisappearing();
            // Disappearing is sent before the switch and Appearing after it, so the tabs'
            // lifecycle handlers run in device order.
            tabs.CurrentPage = tabs.Children[index];
            ((Xamarin.Forms.IPageController)tabs.CurrentPage).SendAppearing();
        });

        /// <summary>
        /// Single throws when the code is missing or duplicated, so a stray product row fails the
        /// test.
        /// </summary>
        static double Stock(AppRun run, string code) => run.Resolve<IDataService>().Get<Produit>(p => p.Code == code).Single().Qte;

        [Fact]
        public void TheLicenceCheckRefusesANewDocument()
        {
            // No licence double is registered here.
            var run = Behind(licensed: false);
            Assert.Null(NewDocument(run, (int)Constants.EnumPieceType.Livraison));
            // The journal is still the visible page after the refusal.
            Assert.IsType<PieceJournalPage>(run.Page);
        }

        [Fact]
        public void CreateADeliveryNoteWithThreeLinesAPriceChangeAndAPartialPayment()
        {
            var run = Behind();
            var ds = run.Resolve<IDataService>();
            var p1 = ds.Get<Produit>(p => p.Code == "P1").Single();
            // OriginId 7 is what the Colisage row matches; PrixVente2 is the tariff-2 price that
            // the price lists offer as TarifIdx 2.
            p1.OriginId = 7; p1.PrixVente2 = 80;
            ds.Update(p1);
            var p2 = ds.Get<Produit>(p => p.Code == "P2").Single();
            p2.PrixVente2 = 40;
            ds.Update(p2);
            ds.Add(new Colisage { ProduitOriginId = 7, Facteur = 6 });       // P1 is packed by 6
            var prefs = run.Resolve<IPrefsService>();
            // Both permissions let the line editor and the price list change a line's price.
            prefs.SetBool(Constants.PermAllowModifyPrice, true); prefs.SetBool("GestionTarifEditPrice", true);
            run.Resolve<IAppSettings>().DefaultModeId = 9;      // the default mode is no longer among the modes: no mode yet
            var vm = NewDocument(run, (int)Constants.EnumPieceType.Livraison);
            SettingsTests.Choose(run, "Mode", "cash");          // the payment mode, picked first in the info tab
            // Cleared so the assertion sees only the dialogs raised by this validation.
            Headless.Dialogs.Clear();
            run.Press(vm.ValidateCommand);   // no customer yet: refused with its message
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.Validation));
            // An Id of 0 means the document was not stored.
            Assert.Equal(0, vm.CurrentEntity.Id);

            vm.KeywordTiers = "C1";
            run.Press(vm.QuickSelectTiersCommand);              // customer by code
            Tab(run, 1);
            run.Scan(vm.BarcodeSearchCommand, "P2");           // the first product scanned: the finder opens on the code
            // The scan opened the product finder; selecting P2 there adds the first line and
            // returns to the editor.
            var finder = (ProduitFinderPageViewModel)run.Page.BindingContext;
            run.Press(finder.SelectEntityCommand, finder.Items.Single(p => p.Code == "P2"));
            Assert.Equal(("P2", "Client"), (Assert.Single(vm.CurrentEntity.Details).ProduitCode, vm.CurrentEntity.Tiers.Nom));
            vm.Keyword = "P1";
            run.Press(vm.QuickAddProduitCommand);               // by code
            vm.Keyword = "P3";
            run.Press(vm.QuickAddProduitCommand);
            // The P3 line is worth 10 × 1.19 = 11.90 TTC, so removing it lowers the total by
            // exactly that amount.
            var total = vm.CurrentEntity.TotalTtc;
            run.Press(vm.DeleteItemCommand, vm.CurrentEntity.Details.Single(d => d.ProduitCode == "P3"));   // swiped away
            Assert.Equal((2, total - 11.90m), (vm.CurrentEntity.Details.Count, vm.CurrentEntity.TotalTtc));
            // Switched on now, so the next quick add opens the quantity pad instead of inserting
            // quantity 1.
            run.Resolve<IAppSettings>().PieceDisplayQtePadAfterInsert = true;
            vm.Keyword = "P3";
            run.Press(vm.QuickAddProduitCommand);               // then the quantity pad
            var pad = (PopQtePadPageViewModel)run.Page.BindingContext;
            // P3 gets quantity 4 through the pad.
            pad.Qte = 4;
            run.Press(pad.OnOkCommand);

            // The line editor works on a tracked copy: each change reaches its handler with the value just set.
            run.Press(vm.EditLineCommand, vm.CurrentEntity.Details.Single(d => d.ProduitCode == "P1"));
            var line = (PieceDetailEditPageViewModel)run.Page.BindingContext;
            // Three packs of 6 give a quantity of 18.
            line.CurrentEntity.QteColis = 3;
            Assert.Equal(18, line.CurrentEntity.Qte);
            run.Press(line.SelectPriceCommand);
            var prices = (PopPVsPageViewModel)run.Page.BindingContext;
            // Tariff 2 sets P1 to 80: 18 × 80 × 1.19 = 1713.60.
            run.Press(prices.SelectPriceCommand, prices.Prices.Single(p => p.TarifIdx == 2));
            Assert.Equal((80m, 1713.60m), (line.CurrentEntity.PuHt, line.CurrentEntity.SousTotalTtc));   // 18 * 80 * 1.19
            // 18 × 100 × 1.19 = 2142.
            SettingsTests.Type(run.Page, "PuHt", "100");        // a price typed stays, the subtotal follows
            Assert.Equal((100m, 2142m), (line.CurrentEntity.PuHt, line.CurrentEntity.SousTotalTtc));
            SettingsTests.Type(run.Page, "RistPourcent", "20"); // 20 % typed on the line at 100
            // The 20 % discount is folded into the unit price (100 → 80), while RistPourcent keeps
            // 20, which brings the subtotal back to 1713.60.
            Assert.Equal((80m, 20d, 1713.60m), (line.CurrentEntity.PuHt, line.CurrentEntity.RistPourcent, line.CurrentEntity.SousTotalTtc));
            run.Press(line.OnOkCommand);
            run.Press(vm.ShowPriceListCommand, vm.CurrentEntity.Details.Single(d => d.ProduitCode == "P2"));   // the line's price, tapped
            prices = (PopPVsPageViewModel)run.Page.BindingContext;
            // P2 is set to its tariff-2 price of 40.
            run.Press(prices.SelectPriceCommand, prices.Prices.Single(p => p.TarifIdx == 2));

            run.Press(vm.ShowVersementCommand);
            var pay = (PopPieceExtraInfosPageViewModel)run.Page.BindingContext;
            // A payment of 100, which becomes the paid part subtracted from the net.
            pay.Versement = 100;
            run.Press(pay.OkCommand);
            Tab(run, 0);
            SettingsTests.Type(run.Page, "RistPourcent", "20"); // the document's discount, in the info tab

            run.Press(vm.ValidateCommand);
            // A successful validation stores the document and shows it.
            Assert.IsType<PieceShowPage>(run.Page);
            var saved = run.Resolve<IPieceDataService>().GetPieceWithRelatedEntities(vm.CurrentEntity.Id);
            // (18 * 80 + 40 + 4 * 10) * 1.19 = 1808.80, less 20 %: 1447.04 TTC; stamp 1 % rounded: 14; net 1461.04; paid 100.
            Assert.Equal((3, 1), (saved.Details.Count, saved.ModePaiement.Id));
            Assert.Equal(1447.04m, saved.TotalTtc);
            Assert.Equal(14m, saved.Timbre);
            // Remaining: the net of 1461.04 less the 100 paid.
            Assert.Equal(1361.04m, saved.Reste);
            // Validation moved the stock; approval, from the view the validation opened, doesn't move it again.
            Assert.Equal(new[] { 82d, 99d, 96d }, new[] { "P1", "P2", "P3" }.Select(c => Stock(run, c)));
            var show = (PieceShowPageViewModel)run.Page.BindingContext;
            // With the file printer the print lands as order.pdf under the data folder, where the
            // next lines read it.
            run.Resolve<IAppSettings>().PrinterType = (int)Constants.PrinterType.FilePrinter;
            run.Press(show.PrintPieceCommand);                  // the receipt, sorted by quantity descending
            var options = (PopPrintParamsPageViewModel)run.Page.BindingContext;
            options.SelectedModel = options.Models.Single(m => m.Id == "ticket");
            options.SelectedSortField = "Qté";
            // Sorting by quantity descending should give P1 (18), then P3 (4), then P2 (1).
            options.SelectedSortType = (int)Constants.Sorted.DESC;
            run.Press(options.ReturnPrintParamsCommand);
            // Read as Latin-1 so every byte maps to one character and the product codes can be
            // located with IndexOf.
            var receipt = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(run.DataDir, "order.pdf", System.IO.SearchOption.AllDirectories).Single(), System.Text.Encoding.Latin1);
            // Orders the codes by where each first appears in the receipt.
            Assert.Equal(new[] { "P1", "P3", "P2" }, new[] { "P1", "P2", "P3" }.OrderBy(c => receipt.IndexOf(c)));
            run.Press(show.ApproveCommand);
            // Still 100 less 18, 1 and 4.
            Assert.Equal(new[] { 82d, 99d, 96d }, new[] { "P1", "P2", "P3" }.Select(c => Stock(run, c)));
            while (!(run.Page.BindingContext is PieceJournalPageViewModel)) run.Back();
            // The journal holds only this document, now marked approved.
            Assert.True(((PieceJournalPageViewModel)run.Page.BindingContext).Items.Single().IsApproved);
        }

        [Fact]
        public void ADeliveryBeyondTheStockOrWithoutASellerIsNotSaved()
        {
            var run = Behind();
            var vm = NewDocument(run, (int)Constants.EnumPieceType.Livraison);
            vm.KeywordTiers = "C1";
            run.Press(vm.QuickSelectTiersCommand);
            Tab(run, 1);
            vm.Keyword = "P1";
            run.Press(vm.QuickAddProduitCommand);
            // The quantity pad opens for the tapped line.
            run.Press(vm.QteChangedCommand, vm.CurrentEntity.Details.Single());   // the line's quantity, tapped
            var pad = (PopQtePadPageViewModel)run.Page.BindingContext;
            // 150 is asked while 100 are in stock.
            pad.Qte = 150;
            run.Press(pad.OnOkCommand);
            Assert.Equal(150, vm.CurrentEntity.Details.Single().Qte);
            run.Press(vm.ValidateCommand);
            Assert.IsType<PopDispoPage>(run.Page);           // 150 asked, 100 in stock
            // Refused: nothing is stored and P1's stock is unchanged.
            Assert.Empty(run.Resolve<IDataService>().GetAll<Piece>());
            Assert.Equal(100, Stock(run, "P1"));

            // Closes the availability popup to get back to the editor.
            run.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
            // With 5 in stock, the only remaining cause for refusal is the missing seller (id 0).
            vm.CurrentEntity.Details.Single().Qte = 5;
            run.Resolve<IAppSettings>().VendeurId = 0;
            Headless.Dialogs.Clear();
            run.Press(vm.ValidateCommand);
            Assert.Contains(Headless.Dialogs, d => d.Contains(Constants.VendeurNotSpecified));
            Assert.Empty(run.Resolve<IDataService>().GetAll<Piece>());
        }
    
        [Fact]
        public void AnImportedPromotionPricesALineOnlyWithPromotionsOn()
        {
            var run = Behind();
            var ds = run.Resolve<IDataService>();
            // Stored as the import stores it, and read as the synch reads it after an import.
            ds.Add(new Promotion { Id = 3, PromoType = 0, Formule = "PoTaux::-10", Enabled = true, EnabledTarif1 = true, EnabledPce = true });
            var p1 = ds.Get<Produit>(p => p.Code == "P1").Single();
            p1.PromoId = 3;
            ds.Update(p1);
            // Runs after P1 is linked to promotion 3.
            PromoHlpr.Init(ds);
            // Each call creates a new document, returns P1's unit price, then backs out to the
            // dashboard so the next call starts from the same place.
            decimal Line()
            {
                var vm = NewDocument(run, (int)Constants.EnumPieceType.Livraison);
                Tab(run, 0);
                vm.KeywordTiers = "C1";
                run.Press(vm.QuickSelectTiersCommand);
                Tab(run, 1);
                vm.Keyword = "P1";
                run.Press(vm.QuickAddProduitCommand);
                var pu = vm.CurrentEntity.Details.Single().PuHt;
                while (!(run.Page.BindingContext is DashboardPageViewModel)) run.Back();
                return pu;
            }
            // The base price of 100 while promotions are off.
            Assert.Equal(100m, Line());
            SettingsTests.Menu(run, Constants.miSettings);
            // The settings switch turns promotions on for the next document.
            run.Run(() => SettingsTests.Toggle(run.Page, "PromotionEnabled").IsToggled = true);
            run.Back();
            // The expected price with the promotion applied is 90.
            Assert.Equal(90m, Line());
        }

        [Fact]
        public void ADiscountTypedOnADocumentWithoutTotalsLeavesTheTotals()
        {
            var run = Behind();
            var vm = NewDocument(run, (int)Constants.EnumPieceType.Livraison);
            vm.KeywordTiers = "C1";
            run.Press(vm.QuickSelectTiersCommand);
            run.Press(vm.ShowVersementCommand);                 // no line yet: every total is zero
            var pop = Assert.IsType<PopPieceExtraInfosPageViewModel>(Assert.IsType<PopPieceExtraInfosPage>(run.Page).BindingContext);
            // Finds the first Entry that follows the Label with the given text, in the page's view
            // order.
            Xamarin.Forms.Entry Field(string label) => SettingsTests.All<Xamarin.Forms.View>(run.Page)
                .SkipWhile(v => (v as Xamarin.Forms.Label)?.Text != label).OfType<Xamarin.Forms.Entry>().First();
            run.Run(() => Field("Remise HT").Text = "10");
            run.Run(() => Field("Remise TTC").Text = "10");
            // With every total at zero, neither discount changes the totals or the net.
            Assert.Equal((0m, 0m, 0m), (pop.TotalHt, pop.TotalTtc, pop.Net));
            run.Press(pop.OkCommand);
            Assert.Equal((0m, 0m), (vm.CurrentEntity.TotalTtc, vm.CurrentEntity.Net));
        }

        /// <summary>
        /// Writes a document with a single P1 line at 100 HT and a net of 119 per unit (100 ×
        /// 1.19), dated daysAgo days before today. It uses the only customer Behind seeds and
        /// payment mode 1.
        /// </summary>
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
            // The Id returned by Add is kept so tests can look the row up later.
            piece.Id = ds.Add(piece);
            return piece;
        }

        static PieceJournalPageViewModel Journal(AppRun run) => run.Open<PieceJournalPageViewModel>(Pages.PieceJournalPage);

        [Fact]
        public void TheJournalFiltersByTypeAndPeriodAndDeletes()
        {
            var run = Behind();
            // Two documents of type 6, one from 1 day ago and one from 40 days ago, plus one of
            // type 2.
            var recent = Stored(run, 6, 1, 1);
            Stored(run, 6, 40, 1);
            Stored(run, 2, 1, 1);
            var journal = Journal(run);
            // Unfiltered, the journal lists all three.
            Assert.Equal(3, journal.Items.Count);
            run.Press(journal.DisplayFilersCommand);
            var filters = (PopFiltersPageViewModel)run.Page.BindingContext;
            filters.SelectedTypePiece = filters.PieceTypes.Single(t => t.Id == 6);
            filters.IsStartDateUsed = true;
            // Type 6 from 7 days ago leaves only the recent one: the 40-day-old document falls
            // before the start date and type 2 is excluded.
            filters.StartDateTime = System.DateTime.Today.AddDays(-7);
            run.Press(filters.ApplyCommand);
            Assert.Equal(recent.Id, Assert.Single(journal.Items).Id);
            run.Press(journal.DeleteItemCommand, journal.Items[0]);
            Assert.Empty(journal.Items);
            // Deleting removes the document from the list and from the database.
            Assert.Null(run.Resolve<IDataService>().GetById<Piece>(recent.Id));
        }

        [Fact]
        public void TheJournalSharesAndShowsADocument()
        {
            var run = Behind();
            // Three units dated today: net 3 × 119 = 357.
            var piece = Stored(run, 6, 0, 3);
            var journal = Journal(run);
            var dir = System.IO.Directory.CreateDirectory(run.Resolve<IFileHelper>().GetReportsPersoDir()).FullName;
            // A custom HTML template that prints the customer's name.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "h" + Constants.ReportsVarHtmlPieceExtension), "<p>{{ piece.tiers.nom }}</p>");
            // Reports are initialised after the template is written.
            run.Run(() => run.Resolve<IPrintReports>().Init());
            run.Resolve<IAppSettings>().DefaultPieceHtmlModelId = "h" + Constants.ReportsVarHtmlPieceExtension;
            run.Press(journal.ShareCommand, journal.Items.Single());   // the HTML receipt, as a PDF, reaches the share sheet
            var pdf = System.IO.Path.Combine(run.DataDir, "Share", "DATA.pdf");
            // Sharing produces the PDF asynchronously, so the test waits until the file exists.
            SynchTests.Until(run, () => System.IO.File.Exists(pdf));
            // PDF literal strings are enclosed in parentheses, so the customer name shows up as
            // "(Client)".
            Assert.Contains("(Client)", System.IO.File.ReadAllText(pdf));
            run.Press(journal.ShowItemCommand, journal.Items.Single());
            var show = Assert.IsType<PieceShowPageViewModel>(Assert.IsType<PieceShowPage>(run.Page).BindingContext);
            Assert.Equal(357m, show.CurrentEntity.Net);
            Assert.Equal("P1", show.CurrentEntity.Details.Single().ProduitCode);
        }
    
        [Fact]
        public void CloneAndTransformOpenTheEditorOnACopy()
        {
            var run = Behind();
            // A customer order with a quantity of 2, used as the source for both copies.
            var order = Stored(run, (int)Constants.EnumPieceType.CommandeClient, 0, 2);
            var journal = Journal(run);
            journal.SelectedEntity = journal.Items.Single();       // the row tapped
            run.Press(journal.ClonePieceCommand, journal.Items.Single());
            var clone = Assert.IsType<PieceEditPageViewModel>(run.Page.BindingContext);
            // The clone keeps the type and the quantity, and Id 0 shows it has not been stored.
            Assert.Equal((order.Type.Id, 2d, 0), (clone.CurrentEntity.Type.Id, clone.CurrentEntity.Details.Single().Qte, clone.CurrentEntity.Id));
            // Returns to the journal before the transform.
            run.Run(() => run.Page.Navigation.PopAsync());
            journal.SelectedEntity = journal.Items.Single();
            run.Press(journal.TransformToBlCommand, journal.Items.Single());
            var bl = Assert.IsType<PieceEditPageViewModel>(run.Page.BindingContext);
            // The transform gives a delivery note whose CmdId points back to the order.
            Assert.Equal(((int)Constants.EnumPieceType.Livraison, order.Id), (bl.CurrentEntity.Type.Id, bl.CurrentEntity.CmdId));
        }
    }
}
