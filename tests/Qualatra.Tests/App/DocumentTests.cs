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
        internal static AppRun Behind()
        {
            var run = new AppRun();
            ((IContainerRegistry)run.App.Container).RegisterInstance(Fake.Of<ILicenseManager>((m, a) =>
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
            return Assert.IsType<PieceEditPageViewModel>(run.Page.BindingContext);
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

            run.Tap(vm.OpenTiersFinderCommand);
            var tiers = (TiersFinderPageViewModel)run.Page.BindingContext;
            run.Tap(tiers.SelectEntityCommand, tiers.Items.Single().Id);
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
    }
}
