/*
 * Lists synthesis templates grouped for display and lets the user open one, empty the local
 * syntheses folder, or pull syntheses over FTP. Load reads every .meta file in the template folder
 * and parses each one as a JSON list of labels. It then rebuilds Grouped with one StatsTypeGroup
 * per distinct label, each holding copies of all labels that share its Group. Clearing and
 * refreshing both call Load afterwards, while a plain sync only updates the displayed last update
 * time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class SynthesesMenuPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// Only files ending in .meta directly in the template folder are read.
        /// </summary>
        const string filter = @"*.meta";
        private readonly IFileHelper FileHelper;
        private readonly INotifUserService _notifUserService;
        private readonly IFtpService Ftp;
        /// <summary>
        /// The collection is created on first access and afterwards only cleared and refilled, so a
        /// bound view keeps the same instance and sees each change.
        /// </summary>
        public ObservableCollection<StatsTypeGroup> Grouped => grouped ??= new ObservableCollection<StatsTypeGroup>();

        public SynthesesMenuPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            FileHelper = dependencyAg.FileHelper;
            _notifUserService = dependencyAg.NotifUserService;
            Ftp = dependencyAg.FtpService;
            Title = Constants.TitleListSyntheses;
        }

        public ObservableCollection<SyntheseLabel> Syntheses => syntheses ??= new ObservableCollection<SyntheseLabel>();

        private ObservableCollection<StatsTypeGroup> grouped;
        private ObservableCollection<SyntheseLabel> syntheses;
        private DelegateCommand<object> dispalySyntheseCommand;
        private DelegateCommand cleanSynthesesCommand;
        private DelegateCommand synchSynthesesCommand;
        private DelegateCommand refreshCommand;

        public override void Load()
        {
            LoadSyntheses();
            RaisePropertyChanged(nameof(SynthLastUpdateData));
        }

        private void LoadSyntheses()
        {
            try
            {
                // Both lists are emptied first, so a missing folder leaves them empty and a
                // failure part way through leaves them partly filled rather than stale.
                Grouped.Clear();
                Syntheses.Clear();
                string folder = FileHelper.GetSynthTemplDir();
                if (!Directory.Exists(folder)) return;
                Directory.EnumerateFiles(folder, filter)
                    .ToList()
                    .ForEach(path =>
                    {
                        var text = File.ReadAllText(path);
                        IList<SyntheseLabel> syntheseLabels = JsonConvert.DeserializeObject<IList<SyntheseLabel>>(text);
                        // Distinctness is decided by SyntheseLabelEqualityComparer. For each
                        // remaining label, a group is filled from the labels of the same parsed
                        // file whose Group equals its Group.
                        syntheseLabels
                            .Distinct(new SyntheseLabelEqualityComparer())
                            .ForEach(sl =>
                            {
                                StatsTypeGroup grp = new StatsTypeGroup
                                {
                                    LongName = sl.Group,
                                    ShortName = ""
                                };
                                syntheseLabels
                                    .Where(v => v.Group == sl.Group)
                                    .ForEach(v => grp.Add(new SyntheseLabel
                                    {
                                        Id = v.Id,
                                        Label = v.Label,
                                        Description = v.Description,
                                        Filename = v.Filename,
                                        Type = v.Type,
                                        Group = v.Group
                                    }));
                                Grouped.Add(grp);
                            });
                    });
            }
            catch (Exception ex)
            {
                // Any exception, such as unreadable JSON in one file, stops the remaining files
                // from being processed, and its message is shown in a dialog.
                _notifUserService.DisplayDialogAsync(Constants.DataTitle, ex.Message);
            }
        }

        public DelegateCommand<object> DispalySyntheseCommand
        {
            get => dispalySyntheseCommand ??= new DelegateCommand<object>(async o =>
            {
                // Anything other than a SyntheseLabel, including null, is ignored and no
                // navigation happens.
                if (!(o is SyntheseLabel data)) return;
                NavigationParameters navigationParameters = new NavigationParameters
                {
                    {Constants.DataParam, data}
                };
                await NavigationService.NavigateAsync(Pages.SynthesesPage, navigationParameters, useModalNavigation: UseAnimation);
            });
        }

        public DelegateCommand CleanSynthesesCommand =>
            cleanSynthesesCommand ??= new DelegateCommand(async () =>
            {
                // Files are deleted only after the user confirms.
                if (await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.CleanSynthesesFolder))
                {
                    string SynthessDir = FileHelper.GetSynthesesDir();
                    OperationResults result = FileHelper.DeleteAllFiles(SynthessDir);
                    // The toast shows all of the result's messages and is marked as success or
                    // problem according to result.Success.
                    _notifUserService.DisplayToast(Constants.TitleDelete, result.GetAllMessagesFormatted(),result.Success? Constants.NotifType.NtSuccess: Constants.NotifType.NtProblem);
                    // Rebuilds the list from the .meta files in the template folder, which lies
                    // inside the folder just emptied, and refreshes the last update time.
                    Load();

                }
            });

        public DelegateCommand SynchSynthesesCommand =>
            synchSynthesesCommand ??= new DelegateCommand(async () => await PullData(false));

        private async Task PullData(bool ForceSync)

        {
            // Disposing the handle when the method ends hides the loading indicator on both the
            // failure return and the success path.
            using var _ = _notifUserService.DisplayLoading(Constants.Importing);
            // Task.Run performs the FTP transfer on a pool thread, and ForceSync is passed through
            // unchanged.
            var result = await Task.Run(() => Ftp.GetSyntheses(ForceSync));
            if (!result.Success)
            {
                await _notifUserService.DisplayDialogAsync(Constants.TitleImport, result.GetAllMessagesFormatted());
                return;
            }
            else
            {
                _notifUserService.DisplayToast(Constants.TitleImport, Constants.SynthesesImported);
            }
            // This line is reached only on success, and the template list itself is not rebuilt
            // here.
            RaisePropertyChanged(nameof(SynthLastUpdateData));
        }

        public string SynthLastUpdateData => AppSettings.SynthLastUpdateData;

        /// <summary>
        /// Load runs even when the forced pull fails, because PullData returns instead of throwing
        /// on an unsuccessful result.
        /// </summary>
        public DelegateCommand RefreshCommand => refreshCommand ??= new DelegateCommand(async () =>
        {
            await PullData(true);
            Load();
        });

    }
}
