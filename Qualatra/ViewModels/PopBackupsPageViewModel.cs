/*
 * Lists the .bak backup files found in a backup folder under the app's external public directory,
 * and lets the user restore or delete one of them. Load fills BackupsFiles through BackupMethod.
 * RestoreCommand goes back to the previous page and passes it the chosen file's path as a
 * navigation parameter. DeleteArchiveCommand asks for confirmation, deletes the file and then
 * rebuilds the list.
 */
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities.Extra;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Qualatra.ViewModels
{
    public class PopBackupsPageViewModel : NavigationViewModel
    {
        private readonly IFileHelper _fileHelper;
        private readonly INotifUserService _notifUserService;
        private DelegateCommand<object> _restoreCommand;
        private DelegateCommand<object> _deleteArchiveCommand;
        private ObservableCollection<BackupItem> _backupsFiles;

        public PopBackupsPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _fileHelper = dependencyAg.FileHelper;
            _notifUserService = dependencyAg.NotifUserService;
            Title = Constants.Backups;
        }
        /// <summary>
        /// Built lazily on first access and reused afterwards; a parameter that is not a BackupItem
        /// does nothing.
        /// </summary>
        public DelegateCommand<object> RestoreCommand =>
           _restoreCommand ?? (_restoreCommand = new DelegateCommand<object>(async obj =>
           {
               if (!(obj is BackupItem a)) return;

               NavigationParameters parms = new NavigationParameters();
               parms.Add(Constants.BakParam, a.FilenamePath);

               // The restore itself is left to the previous page, which receives the full path
               // under Constants.BakParam.
               await NavigationService.GoBackAsync(parms);
           }));
        public DelegateCommand<object> DeleteArchiveCommand =>
          _deleteArchiveCommand ?? (_deleteArchiveCommand = new DelegateCommand<object>(async obj =>
          {
              if (!(obj is BackupItem a)) return;

              // Declining the dialog leaves both the file and the list untouched.
              if (!await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.DeleteSelectedItem))
                  return;

              // If the file is already gone, or deletion reports failure, the list is not
              // refreshed.
              if (await _fileHelper.IsFileExist(a.FilenamePath))
              {
                  if (!_fileHelper.DeleteFile(a.FilenamePath).Success)
                      return;

                  BackupMethod();
              }
          }));
        public ObservableCollection<BackupItem> BackupsFiles => _backupsFiles ?? (_backupsFiles = new ObservableCollection<BackupItem>());

        public override void Load()
        {
            BackupMethod();
        }

        private void BackupMethod()
        {
            // Clearing first keeps repeated calls, from Load and after a delete, from duplicating
            // entries.
            BackupsFiles.Clear();

            var path = Path.Combine(_fileHelper.GetExternalPublicAppDir(null), Constants.BackupdbFolderName);

            // Only names ending in ".bak" are kept, sorted by full path in descending string order
            // rather than by creation time; the size is the byte length made readable by Utils.
            Directory.GetFiles(path).Where(a => a.EndsWith(".bak")).OrderByDescending(a => a).ForEach(file =>
            {
                BackupsFiles.Add(new BackupItem
                {
                    FilenamePath = file,
                    Filename = Path.GetFileNameWithoutExtension(file),
                    CreatedDate = File.GetCreationTime(file).ToString("dd/MM/yyyy HH:mm"),
                    FileSize = Utils.HumanReadableSizeFileSize(new FileInfo(file).Length)
                });
            });
        }
    }
}
