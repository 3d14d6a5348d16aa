using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.ViewModels;
using Xunit;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Tests.App
{
    /// <summary>Stands behind the licence check in tests only: every context is open.</summary>
    public class OpenLicence : ILicenseManager
    {
        public Task<bool> IsLicValid() => Task.FromResult(true);
        public Task<OperationResultsWithData> Validate() => Task.FromResult(new OperationResultsWithData());
        public LicInfos LicenseSummary() => new LicInfos();
        public Task<OperationResults> CanAccess(Context ctxt) => Task.FromResult(new OperationResults());
    }

    [Collection("app")]
    public class LoadingTests
    {
        static T Vm<T>(AppRun run) => Assert.IsType<T>(run.Page.BindingContext);

        [Fact]
        public void LoadingAndUnloadingApprovedMoveTheStockAndAreListed()
        {
            var run = new AppRun();
            ((IContainerRegistry)run.App.Container).RegisterInstance<ILicenseManager>(new OpenLicence());
            var db = run.Resolve<IDataService>();
            db.Add(new PieceType { Id = 13, IsEntree = true });
            db.Add(new PieceType { Id = 14, IsSortie = true });
            foreach (var c in new[] { "p1", "p2", "p3" }) db.Add(new Produit { Code = c, Designation = c, Qte = 10 });

            run.Tap(Vm<DashboardPageViewModel>(run).HomePageItems.First(t => (string)t.CommandParameter == Pages.ChargementJournalPage).Command, Pages.ChargementJournalPage);
            var journal = Vm<ChargementJournalPageViewModel>(run);
            double[] Stock() => new[] { "p1", "p2", "p3" }.Select(c => db.Get<Produit>(p => p.Code == c).Single().Qte).ToArray();

            foreach (var type in new[] { 13, 14 })
            {
                run.Tap(journal.AddItemCommand);
                var types = Vm<PopTypeChargementPageViewModel>(run);
                run.Run(() => types.SelectedTypeChargement = types.ChargementTypes.First(t => t.Id == type));
                var edit = Vm<PieceEditPageViewModel>(run);
                foreach (var (c, q) in new[] { ("p1", 2.0), ("p2", 3.0), ("p3", 4.0) })
                {
                    edit.Keyword = c;
                    run.Tap(edit.QuickAddProduitCommand);
                    var pad = Vm<PopQtePadPageViewModel>(run);
                    pad.Qte = q;
                    run.Tap(pad.OnOkCommand);
                }
                run.Tap(edit.ValidateCommand);
                while (run.Page.BindingContext != journal) run.Run(() => run.Page.Navigation.PopAsync());
                var piece = journal.Items.Single(p => p.Type.Id == type);
                run.Tap(journal.ShowItemCommand, piece);
                var show = Vm<PieceShowPageViewModel>(run);
                Assert.Equal(new[] { 2.0, 3.0, 4.0 }, show.CurrentEntity.Details.Select(d => d.Qte).OrderBy(q => q));
                run.Tap(show.ApproveCommand);
                Assert.Equal(type == 13 ? new[] { 12.0, 13.0, 14.0 } : new[] { 10.0, 10.0, 10.0 }, Stock());
                run.Run(() => run.Page.Navigation.PopAsync());
            }
            Assert.Equal(new[] { 13, 14 }, journal.Items.Select(p => p.Type.Id).OrderBy(t => t));
        }

        [Fact]
        public void WithoutALicenceNoLoadingIsStarted()
        {
            var run = new AppRun();
            run.Tap(Vm<DashboardPageViewModel>(run).HomePageItems.First(t => (string)t.CommandParameter == Pages.ChargementJournalPage).Command, Pages.ChargementJournalPage);
            var journal = Vm<ChargementJournalPageViewModel>(run);
            run.Tap(journal.AddItemCommand);
            Assert.Same(journal, run.Page.BindingContext);
        }
    }
}
