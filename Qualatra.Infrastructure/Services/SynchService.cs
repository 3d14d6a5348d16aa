/*
 * Runs the user-facing data synchronisation. Each public entry point first asks the user to
 * confirm through the notification service, and on refusal shows a cancellation toast. On
 * confirmation it calls ReceiveAndImportData, which fetches files from FTP or Dropbox according to
 * the DataStorage setting and stops with a dialog if the transfer fails. Otherwise ImportData
 * optionally backs up and cleans the database, runs the importer, checks indexes, checkpoints,
 * reinitialises auxiliary and promotion data, moves local import files aside and tidies the remote
 * folder. UploadPhotos is separate and pushes product photos to FTP only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Resources;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.Services
{
    public class SynchService : ISynchService
    {
        private readonly INotifUserService _notifUserService;
        private readonly IFileHelper _fileHelper;
        private readonly IFtpService _ftpService;
        private readonly IDataService _dataService;
        private readonly IDatabaseManager _databaseManager;
        private readonly IDataImporter _dataImporter;
        private readonly IAppSettings _appSettings;
        private readonly IDropBoxService _dropBoxService;

        public SynchService(INotifUserService notifUserService, IFileHelper fileHelper, IFtpService ftpService, IDataService dataService,
                            IDatabaseManager databaseManager, IDataImporter dataImporter, IAppSettings appSettings, IDropBoxService dropBoxService)
        {
            this._notifUserService = notifUserService;
            this._fileHelper = fileHelper;
            this._ftpService = ftpService;
            this._dataService = dataService;
            this._databaseManager = databaseManager;
            this._dataImporter = dataImporter;
            this._appSettings = appSettings;
            this._dropBoxService = dropBoxService;
        }

        /// <summary>
        /// Full import: the user must accept the clean-database prompt, and the caller's SynchType
        /// decides in ImportData whether backup and cleaning run. Exceptions from the prompt or the
        /// import surface as an import dialog rather than propagating.
        /// </summary>
        public async Task ReceiveData(ImportInfos importInfos)
        {
            try
            {
                bool rslt = await ConfirmCleanDB();
                if (rslt)
                {
                    await ReceiveAndImportData(importInfos);
                }
                else
                {
                    WarnUser();
                }
            }
            catch (Exception ex)
            {
                await _notifUserService.DisplayDialogAsync(Constants.TitleImport, ex.Message);
            }
        }

        /// <summary>
        /// The user is prompted twice, here for the product list and again inside ReceiveUpdates;
        /// refusing either one shows the cancellation toast.
        /// </summary>
        public async Task UpdateListProduits()
        {
            bool rslt = await ConfirmData(Constants.GetProdsListMessage);
            if (rslt)
            {
                await ReceiveUpdates(new ImportInfos { DataToGet = Constants.DataToGet.Nomonclature });
            }
            else
            {
                WarnUser();
            }
        }

        /// <summary>
        /// Same double confirmation as UpdateListProduits, but the import targets the Tiers data
        /// set.
        /// </summary>
        public async Task UpdateListTiers()
        {
            bool rslt = await ConfirmData(Constants.GetTiersListMessage);
            if (rslt)
            {
                await ReceiveUpdates(new ImportInfos { DataToGet = Constants.DataToGet.Tiers });
            }
            else
            {
                WarnUser();
            }
        }

        /// <summary>
        /// The passed ImportInfos is modified in place, so a caller that reuses the object
        /// afterwards sees SynchType set to Update.
        /// </summary>
        public async Task ReceiveUpdates(ImportInfos importInfos)
        {
            bool rslt = await _notifUserService.DisplayConfirmDialogAsync(Constants.ClearDataTitle, Constants.ImportDataWithoutCleanDb);
            if(rslt)
            {
                // Updates always use QualatraData, which skips the backup and clean steps in
                // ImportData.
                importInfos.SynchType = Constants.SynchType.Update;
                await ReceiveAndImportData(importInfos);
            }
            else
            {
                WarnUser();
            }
        }

        /// <summary>
        /// Single confirmation, then an Update synch limited to Chargements, so no backup or clean
        /// takes place.
        /// </summary>
        public async Task ReceiveChargements()
        {
            bool rslt = await _notifUserService.DisplayConfirmDialogAsync(Constants.ClearDataTitle, Constants.ImportChgsListMessage);
            if(rslt)
            {
                await ReceiveAndImportData(new ImportInfos { SynchType = Constants.SynchType.Update, DataToGet = Constants.DataToGet.Chargements });
            }
            else
            {
                WarnUser();
            }
        }

        /// <summary>
        /// Same flow as ReceiveChargements, for the Commandes data set.
        /// </summary>
        public async Task ReceiveCommandes()
        {
            bool rslt = await _notifUserService.DisplayConfirmDialogAsync(Constants.ClearDataTitle, Constants.ImportCmdListMessage);
            if(rslt)
            {
                await ReceiveAndImportData(new ImportInfos { SynchType = Constants.SynchType.Update, DataToGet = Constants.DataToGet.Commandes });
            }
            else
            {
                WarnUser();
            }
        }

        /// <summary>
        /// Uploader les photos des produits
        /// </summary>
        public async Task<OperationResults> UploadPhotos(List<int> prodIds)
        {
            var rslt = new OperationResults();
            // An empty id list is not an error: it returns Success true with the end-of-process
            // message and contacts no server.
            if (prodIds.Any())
            {
                List<string> photoPaths = new List<string>();
                // Ids with no matching Produit are skipped silently. For ids 1, 2 and 3 where 2 is
                // missing, only the photos of 1 and 3 are uploaded.
                prodIds.ForEach(prodId =>
                {
                    Produit prod = _dataService.GetById<Produit>(prodId);
                    if (prod != null)
                    {
                        photoPaths.Add(prod.FullPathPhoto);
                    }
                });
                // Every id was unknown, so nothing can be uploaded; this reports failure with the
                // same end-of-process message used for the empty case.
                if (photoPaths.Any())
                {
                    try
                    {
                        // Upload always goes to FTP, whatever DataStorage says, and replaces
                        // remote files with the same names.
                        await _ftpService.UploadFiles(photoPaths, Constants.ActionToDoOnExistingFiles.OverwriteAll);
                    }
                    catch (Exception ex)
                    {
                        // The first upload exception ends the method; its message becomes the only
                        // message in the result.
                        rslt.Success = false;
                        rslt.AddMessage(ex.Message);
                        return rslt;
                    }
                }
                else
                {
                    rslt.Success = false;
                    rslt.AddMessage(Constants.ProceesEnded);
                }
            }
            else
            {
                rslt.Success = true;
                rslt.AddMessage(Constants.ProceesEnded);
            }
            return rslt;
        }

        #region Private methods
        private async Task ReceiveAndImportData(ImportInfos importInfos)
        {
            try
            {
                var rslts = new OperationResults();
                // The setting is lower-cased before matching, so the constants must be lower case.
                // A null setting or an unknown value falls to default, which transfers nothing and
                // judges the fresh OperationResults as it stands.
                switch (_appSettings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:
                        // The loading indicator is disposed when the using block ends, so it
                        // closes even if ReceiveFiles throws.
                        using (_notifUserService.DisplayLoading(Constants.Receiving))
                        {
                            rslts = await _ftpService.ReceiveFiles();
                        }
                        break;
                    case Constants.DataStorageDbx:
                        using (_notifUserService.DisplayLoading(Constants.Receiving))
                        {
                            rslts = await _dropBoxService.ReceiveFiles();
                        }
                        break;
                    default:
                        break;
                }

                if (!rslts.Success)
                {
                    // When the combined messages contain this resource string, the user sees the
                    // generic server-connection message instead of the raw text.
                    if (rslts.GetAllMessagesFormatted().Contains(ResourceStrings.GetString(3646)))
                    {
                        await _notifUserService.DisplayDialogAsync(Constants.TitleImport, Constants.ServerConnectionPb);
                    }
                    else
                    {
                        await _notifUserService.DisplayDialogAsync(Constants.TitleImport, rslts.GetAllMessagesFormatted());
                    }
                    // A failed transfer never reaches ImportData, so the database is left
                    // untouched.
                    return;
                }

                await ImportData(importInfos);
            }
            catch (Exception ex)
            {
                await _notifUserService.DisplayDialogAsync(Constants.TitleImport, ex.Message);
            }
        }

        private async Task ImportData(ImportInfos importInfos)
        {
            try
            {
                // The inner try turns any exception into a dialog, and the outer finally hides the
                // loading overlay on every path, including the early returns.
                try
                {
                    _notifUserService.ShowLoading();
                    OperationResults rslts;
                    // Only a Clean synch backs up and wipes the database; Update synchs import on
                    // top of the existing data.
                    if (importInfos.SynchType == Constants.SynchType.Clean)
                    {
                        if (_appSettings.BackupBeforeImport)
                        {
                            // The backup gets a unique file name so earlier backups are not
                            // overwritten; it runs before cleaning so the old data can still be
                            // recovered.
                            _databaseManager.Backup(FilenameUtils.GetUniqueFileName());
                        }

                        using (_notifUserService.DisplayLoading(Constants.BddCleaning))
                        {
                            // CleanDb is synchronous and is wrapped as a task; a failed clean
                            // stops the import before any data is written.
                            rslts = await TasksExtension.ToTaskAsync<OperationResults>(CleanDb);
                        }

                        if (!rslts.Success)
                        {
                            await _notifUserService.DisplayDialogAsync(Constants.TitleImport, rslts.GetAllMessagesFormatted());
                            return;
                        }
                    }

                    rslts = await _dataImporter.ImportData(importInfos);

                    if (!rslts.Success)
                    {
                        await _notifUserService.DisplayDialogAsync(Constants.TitleImport, rslts.GetAllMessagesFormatted());
                        return;
                    }

                    if (rslts.Success)
                    {
                        // Indexes are checked, then the database is checkpointed, on the thread
                        // pool to keep the UI responsive; each step is awaited, so they run in
                        // sequence.
                        OperationResults res = await Task.Run(CheckIndexes);
                        await Task.Run(CheckpointDb);
                        rslts.AddMessage(Constants.SuccessImport);
                    }
                    // Auxiliary and promotion data are rebuilt from the freshly imported rows, so
                    // they must come after the importer has finished.
                    await Task.Run(InitAuxData);
                    await Task.Run(InitPromoData);
                    // From here on rslts holds the result of moving local import files, and the
                    // remote cleanup steps append their failure messages to it.
                    rslts = ImportFilesFromLocalDir();

                    if (!rslts.Success)
                    {
                        rslts.AddMessage(rslts.GetAllMessagesFormatted());
                    }
                    _notifUserService.ShowLoading(Constants.MoveDeleteFiles);
                    // Matches the storage setting the same way as ReceiveAndImportData.
                    switch (_appSettings.DataStorage?.ToLower())
                    {
                        case Constants.DataStorageFtp:
                            // On FTP, remote files are moved and then the remote folder is cleared
                            // only when MoveImportedData is enabled. A failure in either step is
                            // appended as a message without stopping the other.
                            if (_appSettings.MoveImportedData)
                            {
                                OperationResults resMvFtpBFile = await _ftpService.MoveBruteData();
                                if (!resMvFtpBFile.Success)
                                {
                                    rslts.AddMessage(resMvFtpBFile.GetAllMessagesFormatted());
                                }
                                OperationResults resRsFtpBFile = await _ftpService.DeleteFilesRemoteBruteFolder();
                                if (!resRsFtpBFile.Success)
                                {
                                    rslts.AddMessage(resRsFtpBFile.GetAllMessagesFormatted());
                                }
                            }
                            break;
                        case Constants.DataStorageDbx:
                            // On Dropbox, the remote folder is cleared after every successful
                            // import, with no setting to turn it off.
                            OperationResults resRsDropBFile = await _dropBoxService.DeleteFilesRemoteBruteFolder();
                            if (!resRsDropBFile.Success)
                            {
                                rslts.AddMessage(resRsDropBFile.GetAllMessagesFormatted());
                            }
                            break;
                        default:
                            // For any other storage value the method returns before the final
                            // dialog; the finally block still hides the loading overlay.
                            return;
                    };
                    // The final dialog shows the fixed success text if rslts still reports
                    // success, and otherwise shows every message collected so far.
                    if (rslts.Success)
                    {
                        await _notifUserService.DisplayDialogAsync(Constants.TitleImport, Constants.SuccessImport);
                    }
                    else
                    {
                        await _notifUserService.DisplayDialogAsync(Constants.TitleImport, rslts.GetAllMessagesFormatted());
                    }
                }
                catch (Exception ex)
                {
                    await _notifUserService.DisplayDialogAsync(Constants.TitleImport, ex.Message);
                }
            }
            finally
            {
                _notifUserService.HideLoading();
            }
        }

        private async Task<bool> ConfirmCleanDB() => await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleImport, Constants.ImportDataWithCleanDb);

        private async Task<bool> ConfirmData(string msg) => await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleImport, msg);

        /// <summary>
        /// Delegates the wipe to the database manager and returns its result for the success check
        /// in ImportData.
        /// </summary>
        private OperationResults CleanDb() => _databaseManager.CleanDatabase(false);

        private OperationResults CheckIndexes() => _databaseManager.EnsureIndexes();

        private void CheckpointDb() => _dataService.Checkpoint();

        private void InitAuxData() => AuxHelpers.InitAux(_dataService);

        private void InitPromoData() => PromoHlpr.Init(_dataService);

        /// <summary>
        /// Shown whenever the user refuses a confirmation, as a bottom toast flagged as a problem.
        /// </summary>
        private void WarnUser() => _notifUserService.DisplayToast(Constants.TitleImport, Constants.ImportCancelled, Constants.NotifType.NtProblem, Constants.ToastPos.Bottom);

        /// <summary>
        /// Clears the local import folder by moving its files into the temp log directory.
        /// </summary>
        private OperationResults ImportFilesFromLocalDir()
        {
            string localDirPath = _fileHelper.GetFromAppDir(Constants.LocalDirectoryImportPath);
            string localTempDirPath = _fileHelper.GetTempLogDir();
            // Only files directly in the folder are listed, not those in subfolders. If the folder
            // does not exist, Directory.EnumerateFiles throws, and ImportData's catch shows the
            // message.
            var importFiles = Directory.EnumerateFiles(localDirPath).ToList();
            if(importFiles.Any())
                return _fileHelper.MoveFiles(importFiles, localTempDirPath);
            // With no files to move, a fresh OperationResults is returned as it stands.
            return new OperationResults();
        }
        #endregion
    }
}
