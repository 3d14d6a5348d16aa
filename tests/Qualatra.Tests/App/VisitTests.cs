/*
 * Drives the visit screens end to end through AppRun. NewVisit seeds one customer and one visit
 * status, opens the visits journal and picks the customer type in the pop-up, which leads to the
 * edit page; there it selects the customer and the status. The tests then press OK and check what
 * the journal, the view page, the dialogs and the stored visits hold. The QUALATRA_GPS environment
 * variable supplies the position for the proximity test and is cleared afterwards. The "app"
 * collection runs these tests one after another with the other tests that share the app.
 */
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
        /// <summary>
        /// Returns the run, the journal and the edit page, so a test can act on the form and also
        /// read the list the form saves into. The edit page exists only after a tiers type is
        /// chosen in the pop-up, so the steps must run in this order. A null code leaves the visit
        /// with no customer.
        /// </summary>
        static (AppRun, VisitesJournalPageViewModel, VisiteEditPageViewModel) NewVisit(string code)
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Tiers { Code = "C1", Nom = "Client 1", Type = (int)TiersTypeEnum.Clis, Latitude = "36.70", Longitude = "3.05" });
            db.Add(new StatutVisite { Label = "done" });
            run.Resolve<IAppSettings>().VendeurId = 1;
            var journal = run.Open<VisitesJournalPageViewModel>(Pages.VisitesJournalPage);
            run.Press(journal.AskForTiersTypeCommand);
            var types = run.Vm<PopTypeTiersOptionsPageViewModel>();
            run.Run(() => types.SelectedTypeTiers = types.TypeTiers.First(t => t.Id == (int)TiersTypeEnum.Clis));
            var edit = run.Vm<VisiteEditPageViewModel>();
            edit.KeywordTiers = code;
            run.Press(edit.QuickSelectTiersCommand);
            // Single works only because exactly one StatutVisite was seeded; adding another status
            // would make it throw.
            edit.SelectecStatus = edit.StatutsVisites.Single();
            return (run, journal, edit);
        }

        [Fact]
        public void VisitRecordedForACustomerAppearsInTheJournalAndItsView()
        {
            var (run, journal, edit) = NewVisit("C1");
            Assert.Contains("Client 1", PaymentTests.CustomerShown(run));
            edit.CurrentEntity.Rmq = "met the buyer";
            run.Press(edit.OnOkCommand);
            var v = Assert.Single(journal.Items);
            Assert.Equal(("Client 1", "done"), (v.Tiers.Nom, v.StatutVisite.Label));
            run.Resolve<IAppSettings>().AlwaysAskEntityReadOnly = false;
            v.IsSent = true;   // a sent visit opens read-only, in its view
            run.Press(journal.EditItemCommand, v);
            var show = run.Vm<VisiteShowPageViewModel>();
            Assert.Equal("met the buyer", show.CurrentEntity.Rmq);
            Assert.Equal("done", show.CurrentEntity.StatutVisite.Label);
        }

        [Fact]
        public void VisitWithNoCustomerIsRefused()
        {
            var (run, _, edit) = NewVisit(null);
            // Dialogs are cleared so that the check below sees only the messages raised by
            // pressing OK.
            Headless.Dialogs.Clear();
            run.Press(edit.OnOkCommand);
            // The edit page is still the current binding context, which shows that a refused OK
            // does not navigate away.
            Assert.Same(edit, run.Page.BindingContext);
            Assert.Contains(Headless.Dialogs, d => d.Contains(TiersNotAvailable));
        }

        /// <summary>
        /// The customer sits at 36.70, 3.05. The first position is 0.0001° off on each axis,
        /// roughly 14 m, and its visit is saved within a tolerance of 100. The second position is
        /// hundreds of kilometres away, and an absent position gives nothing to compare, so in both
        /// of those cases no visit is stored.
        /// </summary>
        [Theory]
        [InlineData("36.7001,3.0501", 1)]
        [InlineData("35.0,1.0", 0)]
        [InlineData(null, 0)]
        public void ProximityCheckUsesTheGpsPosition(string gps, int saved)
        {
            Environment.SetEnvironmentVariable("QUALATRA_GPS", gps);
            // The variable is reset in finally so that a failing assertion does not leak the
            // position into later tests.
            try
            {
                var (run, _, edit) = NewVisit("C1");
                var settings = run.Resolve<IAppSettings>();
                settings.VisiteCheckProximite = settings.VisiteSaveCurrentLocation = true;
                settings.ToleratedDistance = 100;
                run.Press(edit.OnOkCommand);
                Assert.Equal(saved, run.Resolve<IDataService>().Get<Visite>(x => true).Count());
            }
            finally { Environment.SetEnvironmentVariable("QUALATRA_GPS", null); }
        }
    }
}
