/*
 * Drives the database tab of the settings through its tiles, using Tiers rows as markers of which
 * database state is live. The first test taps the tiles in layout order: a named backup, a
 * restore, then clean, compact and recreate, checking the rows after each step. The second checks
 * that only .bak files are restored and that deleting a backup removes both its list entry and its
 * file.
 */
using System.IO;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Views;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xamarin.Forms;
using Xunit;
using static Qualatra.Tests.App.SettingsTests;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class DbManagementTests
    {
        [Fact]
        public void BackupRestoreCleanCompactAndRecreateFromTheDataTab()
        {
            var run = new AppRun();
            var data = run.Resolve<IDataService>();
            // Each call stores one marker customer whose code is C followed by the id, so the
            // restored state can be read from the codes.
            void Add(int id) => data.Add(new Tiers { Id = id, Code = "C" + id, Nom = "T" + id });
            Add(1);
            Menu(run, Constants.miSettings);
            // The tiles are the grids on the database page that carry a XamEffects tap command,
            // kept in layout order; the indexes used below depend on that order.
            var tiles = All<Grid>(All<AdvDbManagementPage>(run.Page).Single()).Select(XamEffects.Commands.GetTap).Where(c => c != null).ToList();

            run.Tap(tiles[0]);
            var input = Assert.IsType<UserInputPage>(run.Page);
            All<Entry>(input).Single().Text = "before";
            run.Tap(All<Button>(input).Single().Command);
            // The backup file takes the name typed in the input page plus the .bak extension,
            // inside the backup folder.
            Assert.True(File.Exists(run.Resolve<IFileHelper>().GetDbBackupDir("before.bak")));

            Add(2);
            run.Tap(tiles[1]);
            var backups = Assert.IsType<PopBackupsPageViewModel>(run.Page.BindingContext);
            // Restoring the backup taken while only C1 existed drops customer 2, which was added
            // after it, and returns to the settings page.
            run.Press(backups.RestoreCommand, backups.BackupsFiles.Single(b => b.Filename == "before"));
            Assert.IsType<AdvSettingsPage>(run.Page);
            Assert.Equal(new[] { "C1" }, data.GetAll<Tiers>().Select(t => t.Code));

            // Cleaning empties the table; the compact tile then keeps the single row added after
            // it.
            run.Tap(tiles[2]);
            Assert.Empty(data.GetAll<Tiers>());
            Add(3);
            run.Tap(tiles[3]);
            Assert.Single(data.GetAll<Tiers>());
            // The preference is stored before recreating the database and must survive it, while
            // the table is emptied.
            run.Resolve<IPrefsService>().SetString("kept", "yes");
            run.Tap(tiles[4]);
            Assert.Empty(data.GetAll<Tiers>());
            Assert.Equal("yes", run.Resolve<IPrefsService>().GetString("kept"));
        }

        [Fact]
        public void OnlyBakFilesAreRestoredAndABackupCanBeDeleted()
        {
            var run = new AppRun();
            var data = run.Resolve<IDataService>();
            // The backup named "empty" is taken before any customer exists.
            run.Resolve<IDatabaseManager>().Backup("empty");
            data.Add(new Tiers { Id = 1, Code = "C1", Nom = "First" });
            Menu(run, Constants.miSettings);
            var settings = (AdvSettingsPageViewModel)run.Page.BindingContext;
            run.Press(settings.RestoreDatabaseCommand);
            var backups = (PopBackupsPageViewModel)run.Page.BindingContext;
            var bak = backups.BackupsFiles.Single().FilenamePath;
            // A copy with the .db extension is offered for restore. The customer row still present
            // afterwards shows that it was not restored, since the empty backup would have removed
            // it.
            File.Copy(bak, Path.ChangeExtension(bak, ".db"));
            run.Press(backups.RestoreCommand, new Qualatra.Core.Entities.Extra.BackupItem { FilenamePath = Path.ChangeExtension(bak, ".db") });
            Assert.Single(data.GetAll<Tiers>());

            run.Press(settings.RestoreDatabaseCommand);
            backups = (PopBackupsPageViewModel)run.Page.BindingContext;
            // Deleting the only backup clears the list and removes the original .bak file from
            // disk.
            run.Press(backups.DeleteArchiveCommand, backups.BackupsFiles.Single());
            Assert.Empty(backups.BackupsFiles);
            Assert.False(File.Exists(bak));
        }
    }
}
