using System;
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
    [Collection("app")]
    public class VisitTests
    {
        static T Vm<T>(AppRun run) => Assert.IsType<T>(run.Page.BindingContext);

        static (AppRun, VisitesJournalPageViewModel, VisiteEditPageViewModel) OpenNewVisit()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Tiers { Code = "C1", Nom = "Client 1", Type = (int)TiersTypeEnum.Clis, Latitude = "36.70", Longitude = "3.05" });
            db.Add(new StatutVisite { Label = "done" });
            run.Resolve<IAppSettings>().VendeurId = 1;
            run.Tap(Vm<DashboardPageViewModel>(run).HomePageItems.First(t => (string)t.CommandParameter == Pages.VisitesJournalPage).Command, Pages.VisitesJournalPage);
            var journal = Vm<VisitesJournalPageViewModel>(run);
            run.Tap(journal.AskForTiersTypeCommand);
            var types = Vm<PopTypeTiersOptionsPageViewModel>(run);
            run.Run(() => types.SelectedTypeTiers = types.TypeTiers.First(t => t.Id == (int)TiersTypeEnum.Clis));
            return (run, journal, Vm<VisiteEditPageViewModel>(run));
        }

        [Fact]
        public void VisitRecordedForACustomerAppearsInTheJournalAndItsView()
        {
            var (run, journal, edit) = OpenNewVisit();
            edit.KeywordTiers = "C1";
            run.Tap(edit.QuickSelectTiersCommand);
            edit.SelectecStatus = edit.StatutsVisites.Single();
            edit.CurrentEntity.Rmq = "met the buyer";
            run.Tap(edit.OnOkCommand);

            Assert.Same(journal, run.Page.BindingContext);
            var v = Assert.Single(journal.Items);
            Assert.Equal("Client 1", v.Tiers.Nom);
            run.Tap(journal.ShowItemCommand, v);
            var show = Vm<VisiteShowPageViewModel>(run);
            Assert.Equal("met the buyer", show.CurrentEntity.Rmq);
            Assert.Equal("done", show.CurrentEntity.StatutVisite.Label);
        }

        [Fact]
        public void VisitWithNoCustomerIsRefused()
        {
            var (run, journal, edit) = OpenNewVisit();
            edit.SelectecStatus = edit.StatutsVisites.Single();
            Headless.Dialogs.Clear();
            run.Tap(edit.OnOkCommand);
            Assert.Same(edit, run.Page.BindingContext);
            Assert.Contains(Headless.Dialogs, d => d.Contains(TiersNotAvailable));
        }

        [Theory]
        [InlineData("36.7001,3.0501", true)]
        [InlineData("35.0,1.0", false)]
        [InlineData(null, false)]
        public void ProximityCheckUsesTheGpsPosition(string gps, bool saved)
        {
            Environment.SetEnvironmentVariable("QUALATRA_GPS", gps);
            try
            {
                var (run, journal, edit) = OpenNewVisit();
                var settings = run.Resolve<IAppSettings>();
                settings.VisiteCheckProximite = settings.VisiteSaveCurrentLocation = true;
                settings.ToleratedDistance = 100;
                edit.KeywordTiers = "C1";
                run.Tap(edit.QuickSelectTiersCommand);
                edit.SelectecStatus = edit.StatutsVisites.Single();
                run.Tap(edit.OnOkCommand);
                Assert.Equal(saved ? 1 : 0, run.Resolve<IDataService>().Get<Visite>(x => true).Count());
            }
            finally { Environment.SetEnvironmentVariable("QUALATRA_GPS", null); }
        }
    }
}
