using System.Linq;
using Qualatra.Controls;
using Qualatra.Core.Entities;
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
        internal static T Find<T>(Element e) where T : Element =>
            e as T ?? ((IElementController)e).LogicalChildren.Select(Find<T>).FirstOrDefault(f => f != null);

        internal static void Scan(AppRun run, string code)
        {
            var view = Find<ZXingScannerView>(Assert.IsType<PopScanPage>(run.Page));
            run.Run(() => view.RaiseScanResult(new Result(code, null, null, BarcodeFormat.EAN_13)));
        }

        internal static ProduitsListingPageViewModel OpenStock(AppRun run, params (string code, string des, string bc, decimal pv)[] prods)
        {
            var db = run.Resolve<IDataService>();
            foreach (var p in prods)
                db.Add(new Produit { Code = p.code, Designation = p.des, CodeBarre = p.bc, PrixVente1 = p.pv, Reference = "R" + p.code });
            run.Tap(((DashboardPageViewModel)run.Page.BindingContext).NavigateCommand, Pages.ProduitsListingPage);
            return Assert.IsType<ProduitsListingPageViewModel>(Assert.IsType<ProduitsListingPage>(run.Page).BindingContext);
        }

        [Fact]
        public void StockListSearchesByTextAndByBarcode()
        {
            var run = new AppRun();
            var vm = OpenStock(run, ("P1", "Vis inox", "111", 10), ("P2", "Ecrou", "222", 5), ("P3", "Clou", "333", 1));
            Assert.Equal(3, vm.Items.Count);

            var bar = Find<SearchBarView>(run.Page);
            run.Run(() => bar.Keywords = "ecrou");
            run.Tap(bar.ReturnCommand);
            Assert.Equal("P2", Assert.Single(vm.Items).Code);

            run.Tap(bar.BarcodeSearchCommand);
            Scan(run, "333");
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal("P3", Assert.Single(vm.Items).Code);
        }
    
        [Fact]
        public void EditedPriceShowsInTheListAndOnTheSheetAndAnEmptyDesignationIsRefused()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            var p = new Produit { Code = "P1", Designation = "Vis", PrixVente1 = 10, TaxeId = 3, FamKey = 3, EmplKey = 3, MarqueKey = 3, StatutKey = 3 };
            db.Add(p);
            var list = OpenStock(run);
            run.Tap(list.EditItemCommand, list.Items[0]);
            var edit = Assert.IsType<ProduitEditPageViewModel>(Assert.IsType<ProduitEditPage>(run.Page).BindingContext);
            run.Run(() => edit.CurrentEntity.PrixVente1 = 250);
            run.Tap(edit.OnOkCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal(250, list.Items[0].PrixVente1);
            Assert.Contains(250m.ToString("N2"), Qualatra.Host.Headless.Texts(run.Page));

            run.Tap(list.ShowInfosProduitsCommand, list.Items[0]);
            Assert.IsType<ProduitInfosPage>(run.Page);
            Assert.Contains("PrixVente1 : " + 250m.ToString("N2"), Qualatra.Host.Headless.Texts(run.Page));
            run.Run(() => run.Page.Navigation.PopAsync());

            run.Tap(list.EditItemCommand, list.Items[0]);
            edit = (ProduitEditPageViewModel)run.Page.BindingContext;
            run.Run(() => edit.CurrentEntity.Designation = "");
            run.Tap(edit.OnOkCommand);
            Assert.IsType<ProduitEditPage>(run.Page);
            Assert.Equal("Vis", db.GetById<Produit>(p.Id).Designation);
        }
    }
}
