/*
 * These tests drive the product screens headlessly through AppRun. They seed products and related
 * records into IDataService, open pages, press view-model commands, and check both view-model
 * state and the texts the page renders. Find, Descendants and ButtonOf walk the logical element
 * tree of whatever page is current. Scan raises a result on the pop-up scanner, OpenStock seeds
 * and opens the stock listing, and Licensed swaps in a license manager that grants access. Each
 * test builds its own AppRun, so no state carries over between tests.
 */
using System.Linq;
using Qualatra.Controls;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class ProductTests
    {
        /// <summary>
        /// Depth-first, parent-first search that returns e itself when it is a T. Otherwise it
        /// recurses into LogicalChildren and returns the first non-null hit, or null if the subtree
        /// has none. Select is lazy, so FirstOrDefault stops walking at the first match.
        /// </summary>
        internal static T Find<T>(Element e) where T : Element =>
            e as T ?? ((IElementController)e).LogicalChildren.Select(Find<T>).FirstOrDefault(f => f != null);

        internal static void Scan(AppRun run, string code)
        {
            // Assert.IsType fails the test unless the scanner pop-up is the current page, so a
            // scan command must have been pressed first.
            var view = Find<ZXingScannerView>(Assert.IsType<PopScanPage>(run.Page));
            // The scan result is raised inside run.Run so its handlers execute on the app loop.
            // The format is always EAN_13, whatever code is passed.
            run.Run(() => view.RaiseScanResult(new Result(code, null, null, BarcodeFormat.EAN_13)));
        }

        /// <summary>
        /// Each tuple becomes a Produit whose Reference is "R" plus its code, so codes give
        /// distinct references. With no tuples it only opens the listing over data already in the
        /// store.
        /// </summary>
        internal static ProduitsListingPageViewModel OpenStock(AppRun run, params (string code, string des, string bc, decimal pv)[] prods)
        {
            var db = run.Resolve<IDataService>();
            foreach (var p in prods)
                db.Add(new Produit { Code = p.code, Designation = p.des, CodeBarre = p.bc, PrixVente1 = p.pv, Reference = "R" + p.code });
            // The listing is opened after seeding, so it loads every product added above.
            return run.Open<ProduitsListingPageViewModel>(Pages.ProduitsListingPage);
        }

        /// <summary>The button of the visible page (or its template) that binds the command.</summary>
        internal static Button ButtonOf(AppRun run, System.Windows.Input.ICommand command) =>
            Descendants(run.Page).OfType<Button>().Single(b => b.Command == command);

        /// <summary>
        /// Yields e itself first, then all logical descendants depth-first. ButtonOf relies on this
        /// and fails through Single when zero buttons, or more than one, bind the command.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        [Fact]
        public void StockListSearchesByTextAndByBarcode()
        {
            var run = new AppRun();
            // Three products with distinct designations and barcodes, so each search below must
            // narrow the list to exactly one item.
            var vm = OpenStock(run, ("P1", "Vis inox", "111", 10), ("P2", "Ecrou", "222", 5), ("P3", "Clou", "333", 1));
            Assert.Equal(3, vm.Items.Count);

            var bar = Find<SearchBarView>(run.Page);
            // The keyword is lowercase while the designation is "Ecrou", so the expected single
            // hit shows the text search ignores case.
            run.Run(() => bar.Keywords = "ecrou");
            run.Tap(bar.ReturnCommand);
            Assert.Equal("P2", Assert.Single(vm.Items).Code);

            run.Tap(bar.BarcodeSearchCommand);
            // The barcode search opens the scanner pop-up. Scanning "333" must close it and filter
            // the listing to P3, the product with that barcode.
            Scan(run, "333");
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal("P3", Assert.Single(vm.Items).Code);
        }
    
        [Fact]
        public void EditedPriceShowsInTheListAndOnTheSheetAndAnEmptyDesignationIsRefused()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            // The tax, family, location, brand and status keys are all filled, so the form is
            // complete apart from what the test changes.
            var p = new Produit { Code = "P1", Designation = "Vis", PrixVente1 = 10, TaxeId = 3, FamKey = 3, EmplKey = 3, MarqueKey = 3, StatutKey = 3 };
            db.Add(p);
            var list = OpenStock(run);
            run.Press(list.EditItemCommand, list.Items[0]);
            var edit = Assert.IsType<ProduitEditPageViewModel>(Assert.IsType<ProduitEditPage>(run.Page).BindingContext);
            Assert.Contains("Vis", Qualatra.Host.Headless.Texts(run.Page));
            // The OK button is bound to OnOkCommand and stays disabled until the entity is edited.
            Assert.False(ButtonOf(run, edit.OnOkCommand).IsEnabled);
            run.Run(() => edit.CurrentEntity.PrixVente1 = 250);
            Assert.True(ButtonOf(run, edit.OnOkCommand).IsEnabled);
            run.Press(edit.OnOkCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal(250, list.Items[0].PrixVente1);
            // The price must appear formatted as N2 under the current culture, the same format the
            // assertion builds.
            Assert.Contains(250m.ToString("N2"), Qualatra.Host.Headless.Texts(run.Page));

            run.Press(list.ShowInfosProduitsCommand, list.Items[0]);
            Assert.IsType<ProduitInfosPage>(run.Page);
            Assert.Contains("PrixVente1 : " + 250m.ToString("N2"), Qualatra.Host.Headless.Texts(run.Page));
            // Pops the sheet to return to the listing before the next edit.
            run.Run(() => run.Page.Navigation.PopAsync());

            run.Press(list.EditItemCommand, list.Items[0]);
            edit = (ProduitEditPageViewModel)run.Page.BindingContext;
            // Clearing the designation makes the product invalid. Pressing OK must then keep the
            // edit page open and leave the stored record unchanged.
            run.Run(() => edit.CurrentEntity.Designation = "");
            run.Press(edit.OnOkCommand);
            Assert.IsType<ProduitEditPage>(run.Page);
            Assert.Equal("Vis", db.GetById<Produit>(p.Id).Designation);
            run.Press(edit.OnCancelCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            // After cancel the view model's entity has its designation back, so cancelling
            // restores the entity as well as skipping the save.
            Assert.Equal("Vis", edit.CurrentEntity.Designation);
        }
    
        [Fact]
        public void AFamilyThenASubFamilyPickedOnTheEditPageAreSaved()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Famille { Id = 1, Code = "F1", Label = "Visserie" });
            db.Add(new Famille { Id = 2, Code = "F2", Label = "Outillage" });
            db.Add(new SousFamille { Id = 5, Code = "S5", Label = "Pinces", ParentId = 2 });
            // The product starts in family 1. The sub-family "Pinces" has ParentId 2, so it
            // belongs to the family "Outillage" that is picked first.
            var p = new Produit { Code = "P1", Designation = "Pince", PrixVente1 = 10, TaxeId = 3, FamKey = 1, EmplKey = 3, MarqueKey = 3, StatutKey = 3 };
            db.Add(p);
            // Called after the families and product are added, so it sees them when the edit page
            // is opened.
            AuxHelpers.InitAux(db);
            var list = OpenStock(run);
            run.Press(list.EditItemCommand, list.Items[0]);
            var edit = Assert.IsType<ProduitEditPageViewModel>(Assert.IsType<ProduitEditPage>(run.Page).BindingContext);
            SettingsTests.Choose(run, "Famille", "Outillage");
            SettingsTests.Choose(run, "SousFamille", "Pinces");
            run.Press(edit.OnOkCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            var saved = db.GetById<Produit>(p.Id);
            // Both keys must be stored: FamKey 2 from the first pick and SousFamKey 5 from the
            // second.
            Assert.Equal((2, (int?)5), (saved.FamKey, saved.SousFamKey));
        }

        [Fact]
        public void SheetSearchShowsTheProductAndSeveralHitsArePickedFromAListOrTheFinder()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Produit { Code = "P1", Designation = "Vis inox", Reference = "R", Qte = 7 });
            var p2 = db.Add(new Produit { Code = "P2", Designation = "Vis acier", Reference = "R" });
            var sheet = run.Open<ProduitInfosPageViewModel>(Pages.ProduitInfosPage);
            var bar = Find<SearchBarView>(run.Page);
            // Sets the keywords and taps return, the same path a user's search takes.
            void Search(string kw) { run.Run(() => bar.Keywords = kw); run.Tap(bar.ReturnCommand); }

            // "P1" hits exactly one product, so the sheet shows it directly. Its quantity is
            // rendered as N2.
            Search("P1");
            Assert.Equal("P1", sheet.CurrentEntity.Code);
            Assert.Contains("Qte : " + 7.0.ToString("N2"), Qualatra.Host.Headless.Texts(run.Page));

            // "R" is the reference of both products. This search is expected to open a SelectPage,
            // and picking an item loads that product into the sheet.
            Search("R");
            var select = (Qualatra.Infrastructure.ViewModels.SelectPageViewModel)Assert.IsType<Qualatra.Infrastructure.Views.SelectPage>(run.Page).BindingContext;
            Assert.Equal(2, select.Items.Count);
            run.Run(() => select.Item = select.Items.Single(i => i.Id == p2));
            Assert.Equal("P2", sheet.CurrentEntity.Code);

            // "vis" matches both designations. This search is expected to open the product finder,
            // and selecting there returns to the sheet with the chosen product.
            Search("vis");
            var finder = Assert.IsType<ProduitFinderPageViewModel>(Assert.IsType<ProduitFinderPage>(run.Page).BindingContext);
            Assert.Equal(2, finder.Items.Count);
            run.Press(finder.SelectEntityCommand, finder.Items.Single(i => i.Code == "P1"));
            Assert.IsType<ProduitInfosPage>(run.Page);
            Assert.Equal("P1", sheet.CurrentEntity.Code);
            // Activates the one toolbar item that has no command bound.
            run.Run(() => ((IMenuItemController)run.Page.ToolbarItems.Single(t => t.Command == null)).Activate());   // photo shown
            run.Press(sheet.ViewImageCommand);
            // The image viewer must show the very entity the sheet holds, not a copy.
            Assert.Same(sheet.CurrentEntity, Assert.IsType<PopImageViewerPageViewModel>(Assert.IsType<PopImageViewerPage>(run.Page).BindingContext).CurrentEntity);
        }
    
        /// <summary>
        /// Registers a fake ILicenseManager whose CanAccess completes with an empty
        /// OperationResults and whose other members return null. It then sets each given right to
        /// true in prefs. Pages opened before this call keep the license manager they already have,
        /// so tests reopen the listing afterwards.
        /// </summary>
        static void Licensed(AppRun run, params string[] rights)
        {
            ((IContainerRegistry)run.App.Container).RegisterInstance<ILicenseManager>(Qualatra.Tests.Core.Fake.Of<ILicenseManager>((m, a) =>
                m.Name == nameof(ILicenseManager.CanAccess) ? Task.FromResult(new OperationResults()) : null));
            foreach (var r in rights) run.Resolve<IPrefsService>().SetBool(r, true);
        }

        [Fact]
        public void CreationIsRefusedWithoutLicenceAndBehindItSavesTheChosenTaxAndScannedCode()
        {
            var run = new AppRun();
            run.Resolve<IDataService>().Add(new Taxe { Id = 3, Label = "T19", Taux = 19 });
            // The right to add products is granted, but no license manager has been registered
            // yet.
            run.Resolve<IPrefsService>().SetBool(Constants.PermAllowAddNewProduit, true);
            var list = OpenStock(run);
            run.Press(list.AddItemCommand);
            // Without a license, pressing add leaves the listing in place.
            Assert.IsType<ProduitsListingPage>(run.Page);
            // Pops this first listing so the licensed one opens on a fresh stack.
            run.Run(() => run.Page.Navigation.PopAsync());

            Licensed(run);
            list = OpenStock(run);
            run.Press(list.AddItemCommand);
            var edit = Assert.IsType<ProduitEditPageViewModel>(Assert.IsType<ProduitEditPage>(run.Page).BindingContext);
            run.Press(edit.SelectTaxeCommand);
            var taxes = Assert.IsType<PopTaxesPageViewModel>(Assert.IsType<PopTaxesPage>(run.Page).BindingContext);
            // The only tax seeded, with Id 3, is picked from the pop-up.
            run.Press(taxes.SelectTaxeCommand, taxes.Taxes.Single());
            // Presses the barcode command and feeds the scanned code. The code must land in the
            // Entry whose placeholder is "Code".
            run.Scan(edit.GetBarcodeCommand, "6130000000001");
            Assert.Equal("6130000000001", Descendants(run.Page).OfType<Entry>().Single(e => e.Placeholder == "Code").Text);
            // The remaining keys are set to 1 so the new product can be saved.
            run.Run(() => { var e = edit.CurrentEntity; e.Designation = "Neuf"; e.EmplKey = e.FamKey = e.MarqueKey = e.StatutKey = 1; });
            run.Press(edit.OnOkCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            var p = Assert.Single(list.Items);
            Assert.Equal(("6130000000001", 3, "Neuf"), (p.Code, p.TaxeId, p.Designation));
        }

        [Fact]
        public void CalcStockFollowsTheDocumentsAndTheUnloadingTakesTheStock()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            var list = OpenStock(run, ("P1", "Vis", "1", 1), ("P2", "Clou", "2", 1));
            var (a, b) = (list.Items.Single(i => i.Code == "P1").Id, list.Items.Single(i => i.Code == "P2").Id);
            // Product a receives 10 units and has 4 delivered. Product b has no documents.
            foreach (var (type, prod, qte) in new[] { (Constants.EnumPieceType.Reception, a, 10.0), (Constants.EnumPieceType.Livraison, a, 4.0) })
                db.Add(new Piece { Type = new PieceType { Id = (int)type }, Details = new System.Collections.Generic.List<PieceDetail> { new PieceDetail { ProduitId = prod, Qte = qte } } });
            run.Press(list.CalcStockCommand);
            // The recalculated stock is 10 received minus 4 delivered, giving 6. Product b, with
            // no documents, gets 0.
            Assert.Equal(6, list.Items.Single(i => i.Id == a).Qte);
            Assert.Equal(0, list.Items.Single(i => i.Id == b).Qte);

            Licensed(run, Constants.PermCanCreateStockPieces);
            // Piece type 14 is added before the unloading is created, which then uses it as its
            // type.
            db.Add(new PieceType { Id = 14 });
            run.Run(() => run.Page.Navigation.PopAsync());
            list = OpenStock(run);
            run.Press(list.CreateDechargementCommand);
            // The unloading is the only piece flagged IsChrgDechrg. It has a single line taking
            // all 6 units of product a; product b, with zero stock, gets no line.
            var unloading = Assert.Single(db.GetAll<Piece>().Where(p => p.IsChrgDechrg));
            var line = Assert.Single(unloading.Details);
            Assert.Equal((14, a, 6.0), (unloading.Type.Id, line.ProduitId, line.Qte));
        }
    }
}
