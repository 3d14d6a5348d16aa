using System.IO;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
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
            data.Add(new Tiers { Id = 1, Code = "C1", Nom = "First" });
            Menu(run, Constants.miSettings);
            var settings = run.Page;
            var tiles = All<Grid>(All<AdvDbManagementPage>(settings).Single()).Select(XamEffects.Commands.GetTap).Where(c => c != null).ToList();
            Assert.Equal(5, tiles.Count);

            run.Tap(tiles[0]);
            var input = Assert.IsType<UserInputPage>(run.Page);
            All<Entry>(input).Single().Text = "before";
            run.Tap(All<Button>(input).Single().Command);
            Assert.True(File.Exists(run.Resolve<IFileHelper>().GetDbBackupDir("before.bak")));

            data.Add(new Tiers { Id = 2, Code = "C2", Nom = "Second" });
            run.Tap(tiles[1]);
            var backups = Assert.IsType<PopBackupsPageViewModel>(run.Page.BindingContext);
            run.Tap(backups.RestoreCommand, backups.BackupsFiles.Single(b => b.Filename == "before"));
            Assert.Same(settings, run.Page);
            Assert.Equal(new[] { "C1" }, data.GetAll<Tiers>().Select(t => t.Code));

            run.Tap(tiles[2]);
            Assert.Empty(data.GetAll<Tiers>());

            data.Add(new Tiers { Id = 3, Code = "C3", Nom = "Third" });
            run.Tap(tiles[3]);
            Assert.Single(data.GetAll<Tiers>());

            run.Resolve<IPrefsService>().SetString("kept", "yes");
            run.Tap(tiles[4]);
            Assert.Empty(data.GetAll<Tiers>());
            Assert.Equal("yes", run.Resolve<IPrefsService>().GetString("kept"));
            data.Add(new Tiers { Id = 4, Code = "C4", Nom = "Fourth" });
            Assert.Single(data.GetAll<Tiers>());
        }

        [Fact]
        public void OnlyBakFilesAreRestoredAndABackupCanBeDeleted()
        {
            var run = new AppRun();
            var data = run.Resolve<IDataService>();
            run.Resolve<IDatabaseManager>().Backup("empty");
            data.Add(new Tiers { Id = 1, Code = "C1", Nom = "First" });
            Menu(run, Constants.miSettings);
            var settings = (AdvSettingsPageViewModel)run.Page.BindingContext;
            run.Tap(settings.RestoreDatabaseCommand);
            var backups = (PopBackupsPageViewModel)run.Page.BindingContext;
            var bak = backups.BackupsFiles.Single();
            var copy = Path.ChangeExtension(bak.FilenamePath, ".db");
            File.Copy(bak.FilenamePath, copy);
            run.Tap(backups.RestoreCommand, new BackupItem { FilenamePath = copy });
            Assert.Single(data.GetAll<Tiers>());

            run.Tap(settings.RestoreDatabaseCommand);
            backups = (PopBackupsPageViewModel)run.Page.BindingContext;
            run.Tap(backups.DeleteArchiveCommand, backups.BackupsFiles.Single());
            Assert.Empty(backups.BackupsFiles);
            Assert.False(File.Exists(bak.FilenamePath));
        }
    }
}
