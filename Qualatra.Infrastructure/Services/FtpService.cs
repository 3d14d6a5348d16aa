/*
 * Handles every FTP exchange the app needs and returns an OperationResults (or
 * OperationResultsWithData) instead of throwing. That covers uploading backup and photo files,
 * downloading import, photo, zip, config, report and synthesis files, moving or deleting remote
 * files, fetching and posting license files, and probing the server. Most methods open their own
 * Rebex Ftp session in a using block. The session takes its timeout, server, port, user name and
 * password from IAppSettings and uses UTF-8 encoding. Download methods usually clear or create the
 * local target folder first and then call getFiles, which opens a second session of its own.
 * Exceptions are caught inside each method and turned into a failed result that carries the
 * exception message.
 */
using System;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Rebex.Net;
using System.IO;
using Qualatra.Core;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Extensions;
using Directory = System.IO.Directory;
using Qualatra.Core.Entities.Extra;
using App.Resources;

namespace Qualatra.Infrastructure.Services
{
    public class FtpService : IFtpService
    {
        #region Ctor and member vars

        /// <summary>
        /// Injected collaborators, set once by the constructor. _prefs is used only by
        /// GetSyntheses, which reads the server address from it and writes the last-sync stamp to
        /// it.
        /// </summary>
        IPrefsService _prefs;
        IAppSettings _appSettings;
        IFileHelper _fileHelper;
        IConnectivityService _connectivityService;

        public FtpService(IFileHelper fileHelper, 
                          IConnectivityService connectivityService,
                          IPrefsService prefsService,
                          IAppSettings appSettings) {
            _fileHelper = fileHelper;
            _connectivityService = connectivityService;
            _prefs = prefsService;
            _appSettings = appSettings;
        }
        #endregion

        #region import & export data (backup)

        /// <summary>
        /// Uploads the files in the local export folder that match pattern to the remote export
        /// directory, creating that remote path first when it is missing. The local matching files
        /// are deleted on the disconnected, nothing-matched and exception paths, but are kept after
        /// a successful upload. The enum value is cast straight to Rebex.IO.ActionOnExistingFiles,
        /// so both enums must keep the same numeric values.
        /// </summary>
        public async Task<OperationResults> UploadFiles(string pattern,
                                                        Constants.ActionToDoOnExistingFiles actionToDoOnExistingFiles =
                    Constants.ActionToDoOnExistingFiles.OverwriteAll) {
            var result = new OperationResults();
            // The connectivity check runs before any FTP work, and when it fails the prepared
            // backup files are discarded along with the attempt.
            if (!_connectivityService.IsConnected) {
                deleteBackupFiles(pattern);
                result.Success = false;
                result.AddMessage(Constants.TitleDisconnectedState);
                return result;
            }
            var folderPath = _fileHelper.GetFromAppDir(Constants.LocalDirectoryExportPath);
            // The FileSet is rooted at the export folder, and Include limits it to pattern. The
            // same set is counted here and passed to UploadAsync below, so the files counted are
            // exactly the files that get sent.
            var fileSet = new Rebex.IO.FileSet(folderPath);
            fileSet.Include(pattern);
            var items = fileSet.GetLocalItems();
            // For example, if pattern matches no files the count is 0, so the local files are
            // cleaned up and NoData is returned without connecting.
            if (items == null || items.Count <= 0) {
                deleteBackupFiles(pattern);
                result.Success = false;
                result.AddMessage(Constants.NoData);
                return result;
            }
            try {
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;

                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    if (!ftp.DirectoryExists(_appSettings.RemoteDirectoryExportPath)) {
                        // The result is replaced by CreatePath's outcome. If creation fails, the
                        // method returns here with the session disposed and the local backup files
                        // left in place.
                        result = FtpHelper.CreatePath(ftp, _appSettings.RemoteDirectoryExportPath);
                        if (!result.Success) {
                            return result;
                        }
                    }
                    await ftp.UploadAsync(fileSet,
                                      _appSettings.RemoteDirectoryExportPath,
                                       Rebex.IO.TransferMethod.Copy,
                                       (Rebex.IO.ActionOnExistingFiles)actionToDoOnExistingFiles, null);
                }
                // Reached only when the upload finished without throwing.
                result.Success = true;

                return result;
            } catch (Exception ex) {
                deleteBackupFiles(pattern);
                result.AddMessage(ex.Message);
                result.Success = false;

                return result;
            }
        }
        /// <summary>
        /// Resolves the same local export folder that UploadFiles uses, so a single pattern chooses
        /// both the files to upload and the files to remove.
        /// </summary>
        private void deleteBackupFiles(string pattern) {
            var folderPath = _fileHelper.GetFromAppDir(Constants.LocalDirectoryExportPath);
            _fileHelper.DeleteAllFiles(folderPath, pattern);
        }
        /// <summary>
        /// Uploads each given local path, one after another, to the remote photo directory,
        /// creating it when it is absent. There is no connectivity pre-check, and the default
        /// OverwriteOlder differs from the OverwriteAll default of the pattern overload. If an
        /// upload throws mid-loop, the files sent before it stay on the server and the exception
        /// message is returned.
        /// </summary>
        public async Task<OperationResults> UploadFiles(IEnumerable<string> files,
                                                        Constants.ActionToDoOnExistingFiles actionToDoOnExistingFiles
                    = Constants.ActionToDoOnExistingFiles.OverwriteOlder) {
            var result = new OperationResults();
            try {
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    if (!ftp.DirectoryExists(_appSettings.RemoteDirectoryPhotoPath)) {
                        result = FtpHelper.CreatePath(ftp, _appSettings.RemoteDirectoryPhotoPath);
                        if (!result.Success) {
                            return result;
                        }
                    }
                    foreach (var file in files) {
                        // MatchFilesShallow makes each entry match files at its own level only,
                        // without descending into subfolders.
                        await ftp.UploadAsync(file,
                                          _appSettings.RemoteDirectoryPhotoPath,
                                           Rebex.IO.TraversalMode.MatchFilesShallow,
                                           Rebex.IO.TransferMethod.Copy,
                                           (Rebex.IO.ActionOnExistingFiles)actionToDoOnExistingFiles, null);
                    }
                    // When CreatePath ran and succeeded, its result object is the one returned
                    // here.
                    return result;
                }
            } catch (Exception ex) {
                result.AddMessage(ex.Message);
                result.Success = false;
                return result;
            }
        }
        /// <summary>
        /// After the connectivity check, this empties the local import folder (top-level files
        /// only) or creates it. It then downloads every file of the remote import directory through
        /// getFiles, with no pattern.
        /// </summary>
        public async Task<OperationResults> ReceiveFiles() {
            var ftpConnexionTest = CheckConnexion();
            if (!ftpConnexionTest.Success) {
                return ftpConnexionTest;
            }
            var localDirectory = Constants.LocalDirectoryImportPath;
            var folderPath = _fileHelper.GetFromAppDir(localDirectory);

            if (Directory.Exists(folderPath)) {
                // Nothing in this method catches exceptions, so a File.Delete failure, such as a
                // locked file, propagates to the caller.
                System.IO.Directory.GetFiles(folderPath).ForEach(System.IO.File.Delete);
            } else {
                // A DirectoryInfo that does not report Exists is treated as a failed creation, and
                // the folder path is appended to the PbWhenCreateFolder message.
                if (!Directory.CreateDirectory(folderPath).Exists) {
                    ftpConnexionTest.AddMessage($"{Constants.PbWhenCreateFolder}{folderPath}");
                    ftpConnexionTest.Success = false;
                    return ftpConnexionTest;
                }
            }
            // getFiles opens a separate FTP session, and its result is returned unchanged.
            return await getFiles(_appSettings.RemoteDirectoryImportPath, folderPath);
        }
        /// <summary>
        /// Prepares the same local import folder as ReceiveFiles, wiping every file in it. It then
        /// downloads only the remote import files whose names end with Constants.extChrg2.
        /// </summary>
        public async Task<OperationResults> ReceiveChargement() {
            var ftpConnexionTest = CheckConnexion();
            if (!ftpConnexionTest.Success) {
                return ftpConnexionTest;
            }
            var folderPath = _fileHelper.GetFromAppDir(Constants.LocalDirectoryImportPath);

            if (Directory.Exists(folderPath)) {
                System.IO.Directory.GetFiles(folderPath).ForEach(System.IO.File.Delete);
            } else {
                if (!Directory.CreateDirectory(folderPath).Exists) {
                    ftpConnexionTest.AddMessage($"{Constants.PbWhenCreateFolder}{folderPath}");
                    ftpConnexionTest.Success = false;
                    return ftpConnexionTest;
                }
            }
            // The mask is "*" followed by the extension, so only names ending in that extension
            // are fetched.
            return await getFiles(_appSettings.RemoteDirectoryImportPath, folderPath, $"*{Constants.extChrg2}");
        }
        #endregion

        #region Import Params related methods

        /// <summary>
        /// Combines the connectivity check with a check that UserName and Server have values;
        /// password and port are not checked. On disconnect, the connectivity messages are copied
        /// into a fresh result as one formatted message. Success is assigned only on the failing
        /// paths here.
        /// </summary>
        private OperationResults checkAppSettingsForFtp() {
            var result = new OperationResults();
            var connexionTest = CheckConnexion();
            if (!connexionTest.Success) {
                result.Success = false;
                result.AddMessage(connexionTest.GetAllMessagesFormatted());
            } else {
                if (!_appSettings.UserName.HasValue() || !_appSettings.Server.HasValue()) {
                    result.Success = false;
                    result.AddMessage(Constants.ChackFtpParams);
                }
                return result;

            }
            return result;
        }

        /// <summary>
        /// Downloads the single remote file configFile into the external private app directory,
        /// overwriting any local copy. Because the settings check runs first, a missing server or
        /// user name fails before any connection attempt.
        /// </summary>
        public async Task<OperationResults> ImportParamsFile(string configFile) {
            var result = new OperationResults();
            try {
                result = checkAppSettingsForFtp();
                if (!result.Success) {
                    return result;
                }
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    // NonRecursive with a file path fetches just that one file.
                    await ftp.DownloadAsync(configFile,
                                           _fileHelper.GetExternalPrivateAppDir(),
                                           Rebex.IO.TraversalMode.NonRecursive,
                                               Rebex.IO.TransferMethod.Copy,
                                               Rebex.IO.ActionOnExistingFiles.OverwriteAll);
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Checks connectivity only, without contacting the FTP server. Success is set explicitly
        /// in both branches, so callers can test it directly.
        /// </summary>
        private OperationResults CheckConnexion() {
            var result = new OperationResults();
            if (!_connectivityService.IsConnected) {
                result.Success = false;
                result.AddMessage(Constants.TitleDisconnectedState);
            } else {
                result.Success = true;
            }
            return result;
        }

        /// <summary>
        /// Lists the remote config files and returns them in Data as a list of ConfigItem. For
        /// example, the remote path ".../site1" plus ConfigFilenameExt gives FileName "site1" and
        /// FileNamePath set to the full remote path. A disconnected state and an empty listing both
        /// come back with Success false and Data null, differing only in their message.
        /// </summary>
        public async Task<OperationResultsWithData> GetConfigsListEx() {

            var result = new OperationResultsWithData();
            var fileSizes = new List<ConfigItem>();
            try {
                if (!_connectivityService.IsConnected) {
                    result.Success = false;
                    result.Data = null;
                    result.AddMessage(Constants.TitleDisconnectedState);
                    return result;
                }
                using (var ftp = new Ftp { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    // The mask joins the configs directory with "*" and the config extension, and
                    // MatchFilesShallow keeps the match inside that one directory.
                    var items = await ftp.GetItemsAsync($"{_appSettings.RemoteDirectoryConfigsPath}/*{Constants.ConfigFilenameExt}",
                                         Rebex.IO.TraversalMode.MatchFilesShallow);
                    foreach (var item in items) {
                        fileSizes.Add(new ConfigItem { FileName = Path.GetFileNameWithoutExtension(item.Path), FileNamePath = item.Path });
                    }
                    // Only a non-empty list counts as success; an empty one falls through to the
                    // NoData result below.
                    if (fileSizes.Any()) {
                        result.Success = true;
                        result.Data = fileSizes;
                        return result;
                    }

                }
                result.Success = false;
                result.Data = null;
                result.AddMessage(Constants.NoData);
                return result;
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }

        #endregion
        #region remote backup files
        /// <summary>
        /// Deletes the files matching Constants.FilePattern directly inside the remote export
        /// directory, leaving subfolders alone. There is no connectivity pre-check, so an
        /// unreachable server shows up only as the caught exception message.
        /// </summary>
        public async Task<OperationResults> CleanRemoteDataFolder() {
            OperationResults result = new OperationResults();
            try {
                var remoteFolderPath = _appSettings.RemoteDirectoryExportPath;
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    await ftp.DeleteAsync(remoteFolderPath + $"/{Constants.FilePattern}", Rebex.IO.TraversalMode.MatchFilesShallow);
                }
                result.Success = true;
                result.AddMessage(Constants.DataCleanedSuccesfully);

            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same deletion as CleanRemoteDataFolder, but applied to the remote import directory and
        /// reporting a different success message.
        /// </summary>
        public async Task<OperationResults> DeleteFilesRemoteBruteFolder() {
            OperationResults result = new OperationResults();
            try {
                var remoteFolderPath = _appSettings.RemoteDirectoryImportPath;
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    await ftp.DeleteAsync($"{remoteFolderPath}/{Constants.FilePattern}", Rebex.IO.TraversalMode.MatchFilesShallow);
                }
                result.Success = true;
                result.AddMessage(Constants.AllFilesDeletedSuccessfully);

            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Narrows the deletion to names matching Constants.FilePattern with ext appended. A null
        /// remote import path is passed to FileSet as an empty string.
        /// </summary>
        public async Task<OperationResults> DeleteFilesRemoteBruteFolder(string ext) {
            OperationResults result = new OperationResults();
            try {
                var remoteFolderPath = _appSettings.RemoteDirectoryImportPath;
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    await ftp.DeleteAsync(new Rebex.IO.FileSet(remoteFolderPath ?? "", $"{Constants.FilePattern}{ext}"), Rebex.IO.TraversalMode.MatchFilesShallow);
                }
                result.Success = true;
                result.AddMessage(Constants.DataCleanedSuccesfully);

            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Checks that the remote photo directory exists and makes sure the local photo directory
        /// exists, without clearing it. It then downloads every remote photo through getFiles. This
        /// session serves only the existence check, while getFiles opens its own for the transfer.
        /// </summary>
        public async Task<OperationResults> GetPhotos() {
            var result = new OperationResults();
            try {
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    if (!ftp.DirectoryExists(_appSettings.RemoteDirectoryPhotoPath)) {
                        // check if folder in remote exit
                        result.Success = false;
                        result.AddMessage(Constants.RemotePhotoDirNotExist);
                        return result;
                    }
                    var localPath = _fileHelper.GetPhotoDir();
                    // The && short-circuits, so CreateDirectory runs only when the folder is
                    // missing.
                    if (!Directory.Exists(localPath) && !Directory.CreateDirectory(localPath).Exists) {
                        result.AddMessage($"{Constants.PbWhenCreateFolder}{localPath}");
                        result.Success = false;
                        return result;
                    }
                    // With OverwriteOlder inside getFiles, local photos that are not older than
                    // the remote copy are left as they are.
                    return await getFiles(_appSettings.RemoteDirectoryPhotoPath, localPath);
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }
        #endregion

        #region zip packages
        /// <summary>
        /// Works like GetPhotos but uses PhotoLocalPath under the app directory and handles only
        /// zip files. It first deletes the local files matching ZipFileExt, then downloads the
        /// remote files matching FilePattern plus ZipFileExt.
        /// </summary>
        public async Task<OperationResults> GetZipPhotos() {
            var result = new OperationResults();
            try {
                var localPath = Constants.PhotoLocalPath;
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;

                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    if (!ftp.DirectoryExists(_appSettings.RemoteDirectoryPhotoPath)) {
                        // check if folder in remote exit
                        result.Success = false;
                        result.AddMessage(Constants.RemotePhotoDirNotExist);
                        return result;
                    }

                    var localFolder = _fileHelper.GetFromAppDir(localPath);
                    if (!Directory.Exists(localFolder) && !Directory.CreateDirectory(localFolder).Exists) {
                        result.AddMessage(Constants.PbWhenCreateFolder + localFolder);
                        result.Success = false;
                        return result;
                    }
                    var pattern = Constants.ZipFileExt;


                    // ZipFileExt serves both as the delete pattern here and as the suffix of the
                    // download mask. Deleting first means every zip is fetched fresh, instead of
                    // OverwriteOlder keeping newer local copies.
                    var res = _fileHelper.DeleteAllFiles(localFolder, pattern);
                    if (!res.Success) {
                        result.AddMessage(res.GetAllMessagesFormatted());
                        result.Success = false;
                        return result;
                    }
                    // The result of getFiles becomes the return value, replacing the earlier
                    // result.
                    result = await getFiles(_appSettings.RemoteDirectoryPhotoPath, localFolder, $"{Constants.FilePattern}{pattern}");
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }

        #endregion

        #region other methods

        /// <summary>
        /// Builds a remote backup folder path from the configs path plus a timestamp subfolder. For
        /// example, "/a/b/configs" has parent "/a/b" and grandparent "/a", giving
        /// "/a/&lt;RemoteBackupRootDir&gt;/&lt;timestamp&gt;". With no grandparent the parent is
        /// used, and with no parent the configs path itself. System.IO local-path functions do the
        /// splitting, and FullName resolves a relative path against the process's current
        /// directory.
        /// </summary>
        private string mountBackupRemoteDirPath() {
            var exportRemotePath = _appSettings.RemoteDirectoryConfigsPath;
            string bkPath;
            DirectoryInfo di = System.IO.Directory.GetParent(exportRemotePath);
            if (di == null) {
                bkPath = System.IO.Path.Combine(exportRemotePath, Constants.RemoteBackupRootDir);
            } else {
                // Climbs one more level from the parent; the grandparent is used as the root when
                // it exists.
                var parent = Directory.GetParent(di.FullName);
                var root = (parent == null) ? di.FullName : parent.FullName;
                bkPath = System.IO.Path.Combine(root, Constants.RemoteBackupRootDir);
            }
            // Uses the local clock and Constants.FormatBackupFilename, so each call names its own
            // folder as finely as that format distinguishes times.
            var pathDate = DateTime.Now.ToString(Constants.FormatBackupFilename);
            return System.IO.Path.Combine(bkPath, pathDate);
        }
        /// <summary>
        /// Moves the files of the remote "brute" folder to a dated backup folder
        /// </summary>
        public async Task<OperationResults> MoveBruteData() {
            // Success is not assigned on the normal path, so the result keeps whatever state
            // OperationResults starts with.
            OperationResults result = new OperationResults();
            try {
                var remoteFolderPath = _appSettings.RemoteDirectoryImportPath;
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    // The backup path is computed once per call, so all files moved in this run
                    // land in the same folder. The folder is created before the listing.
                    var bkPath = mountBackupRemoteDirPath();
                    await ftp.CreateDirectoryAsync(bkPath);
                    // Lists only the top level of the remote import directory.
                    var items = await ftp.GetItemsAsync(remoteFolderPath + "/*", Rebex.IO.TraversalMode.MatchFilesShallow);

                    foreach (var item in items) {
                        var fileName = Path.GetFileName(item.Path);
                        // Directory entries and paths without a file name are skipped.
                        if (item.IsFile && fileName.HasValue()) {
                            var destinationItem = Path.Combine(bkPath, fileName);
                            // Rename moves the file on the server without any data transfer. It is
                            // a blocking call inside this async method.
                            ftp.Rename(item.Path, destinationItem);
                        }
                    }
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Moves the files of the remote "brute" folder having a given extension to a dated backup folder
        /// </summary>
        /// <param name="ext">specific extension</param>
        public async Task<OperationResults> MoveBruteData(string ext) {
            // Same flow as the parameterless MoveBruteData, with an extension filter on each
            // listed entry.
            OperationResults result = new OperationResults();

            try {
                var remoteFolderPath = _appSettings.RemoteDirectoryImportPath;
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    var bkPath = mountBackupRemoteDirPath();
                    await ftp.CreateDirectoryAsync(bkPath);
                    var items = await ftp.GetItemsAsync(remoteFolderPath + "/*", Rebex.IO.TraversalMode.MatchFilesShallow);

                    foreach (var item in items) {
                        // string.EndsWith(string) is case-sensitive, so ".csv" matches "a.csv" but
                        // not "a.CSV".
                        if (item.Path.EndsWith(ext)) {
                            if (item.IsFile) {
                                var fileName = Path.GetFileName(item.Path);
                                if (fileName.HasValue()) {
                                    var destinationItem = Path.Combine(bkPath, fileName);
                                    ftp.Rename(item.Path, destinationItem);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Shared download helper used by ReceiveFiles, ReceiveChargement, GetPhotos, GetZipPhotos
        /// and GetSyntheses. It opens its own session and copies from the remote folder photoDir
        /// into localPath with OverwriteOlder. Success is set false only when an exception is
        /// caught.
        /// </summary>
        private async Task<OperationResults> getFiles(string photoDir, string localPath, string pattern = null) {
            var result = new OperationResults();
            try {
                using (var ftp = new Ftp()) {
                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    // With a pattern, a FileSet rooted at photoDir filters by the mask. When
                    // pattern has no value, such as the default null, the whole folder is fetched
                    // without recursion.
                    if (pattern.HasValue()) {
                        await ftp.DownloadAsync(new Rebex.IO.FileSet(photoDir, pattern),
                                                localPath,
                                                Rebex.IO.TransferMethod.Copy,
                                                Rebex.IO.ActionOnExistingFiles.OverwriteOlder);
                    } else {
                        // The hidden mask (ResourceStrings 12553) can't match off its table: every file of the folder is fetched, as on Dropbox.
                        await ftp.DownloadAsync(photoDir,
                                                localPath, Rebex.IO.TraversalMode.MatchFilesShallow,
                                                Rebex.IO.TransferMethod.Copy,
                                                Rebex.IO.ActionOnExistingFiles.OverwriteOlder);
                    }
                }
            } catch (Exception ex) {
                result.AddMessage(ex.Message);
                result.Success = false;
            }
            return result;
        }
        #endregion
        #region licence related methods
        /// <summary>
        /// Reads a license file from the separate license server into memory and returns its text
        /// in Data. The address, credentials and timeout come from Constants, and the library's
        /// default port is used. The remote path is remoteLicFolder concatenated directly with
        /// filename, so that constant must end with a path separator.
        /// </summary>
        public async Task<OperationResultsWithData> GetLicFile(string filename) {
            var result = new OperationResultsWithData();

            try {
                using (var ftp = new Ftp { Timeout = Constants.LicenseServerTimeout }) {

                    ftp.Encoding = System.Text.Encoding.UTF8;

                    var licFilename = Constants.remoteLicFolder + filename;

                    await ftp.ConnectAsync(Constants.LicenseServerAddress);
                    await ftp.LoginAsync(Constants.LicenseServerUserName, Constants.LicenseServerPwd);
                    var stream = new MemoryStream();

                    // Downloads into a MemoryStream rather than a file.
                    await ftp.GetFileAsync(licFilename, stream);
                    // GetFileAsync leaves the stream position at the end, so without this rewind
                    // ReadToEndAsync would return an empty string.
                    stream.Seek(0, SeekOrigin.Begin);
                    var streamReader = new StreamReader(stream);
                    result.Data = await streamReader.ReadToEndAsync();
                }
            } catch (Exception ex) {
                result.Success = false;
                // FTP reply code 550 means the file is unavailable. It is detected by searching
                // the message text and reported as LicenseNotFound instead of the raw message.
                if (ex.Message.Contains("550")) {
                    result.AddMessage(Constants.LicenseNotFound);
                    return result;
                }
                result.AddMessage(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Uploads the crypted text as a file named filename on the license server. No Encoding is
        /// set on this session, so file names use the library default. Success depends only on the
        /// byte count returned by PutFileAsync.
        /// </summary>
        public async Task<OperationResults> SendRequest(string crypted, string filename) {
            var result = new OperationResults();
            try {
                using (var ftp = new Ftp { Timeout = Constants.LicenseServerTimeout }) {
                    await ftp.ConnectAsync(Constants.LicenseServerAddress);
                    await ftp.LoginAsync(Constants.LicenseServerUserName, Constants.LicenseServerPwd);
                    // UTF8Encoding(true) affects only GetPreamble; GetBytes emits no byte-order
                    // mark, so the bytes are plain UTF-8 of crypted.
                    var stream = new MemoryStream(new System.Text.UTF8Encoding(true).GetBytes(crypted));
                    var sentBytes = await ftp.PutFileAsync(stream, filename);
                    // An empty crypted string yields 0 bytes sent and is reported as
                    // LicenseRequestNotSent.
                    if (sentBytes > 0) {
                        result.Success = true;
                        result.AddMessage(Constants.LicenseRequestSent);
                        return result;
                    }
                    result.Success = false;
                    result.AddMessage(Constants.LicenseRequestNotSent);
                    return result;
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Downloads logo.png from the remote reports directory to the local logo path. The
        /// settings check runs first, and its result is returned when the download succeeds.
        /// </summary>
        public async Task<OperationResults> GetLogoAsync() {
            var remoteLogoPath = $"{_appSettings.RemoteDirectoryReportsPath}/logo.png";
            var result = new OperationResults();
            try {
                result = checkAppSettingsForFtp();
                if (!result.Success) {
                    return result;
                }
                using (var ftp = new Ftp()) {

                    ftp.Timeout = _appSettings.Timeout;
                    ftp.Encoding = System.Text.Encoding.UTF8;

                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                    // Both offsets are 0, so the transfer starts at the beginning of the remote
                    // file and of the local file.
                    await ftp.GetFileAsync(remoteLogoPath, _fileHelper.GetLocLogoFullPathname(), 0, 0);
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
            return result;
        }
        /// <summary>
        /// Checks the remote reports directory, lists its top-level entries and stops with
        /// NoDataToImport when there are none. It then ensures the local reports directory exists,
        /// clears it and downloads each file over the same session. The local clearing happens only
        /// after the listing is non-empty, so an empty remote folder leaves existing local reports
        /// untouched.
        /// </summary>
        public async Task<OperationResults> GetReportsPerso() {
            var result = new OperationResults();
            try {
                var remoteFolder = $"{_appSettings.RemoteDirectoryReportsPath}/*";
                using (var ftp = new Ftp { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    if (!ftp.DirectoryExists(_appSettings.RemoteDirectoryReportsPath)) {
                        // check if folder in remote exit
                        result.Success = false;
                        result.AddMessage(Constants.RptPersoRemoteFolderNotExist);
                        return result;
                    }
                    var filesToDownload = await ftp.GetItemsAsync(remoteFolder,
                                         Rebex.IO.TraversalMode.NonRecursive);
                    // The count includes directories as well as files. A folder holding only
                    // subdirectories passes this check, then has its local copy cleared while
                    // nothing is downloaded.
                    if (filesToDownload.Count <= 0) {
                        result.Success = false;
                        result.AddMessage(Constants.NoDataToImport);
                        return result;
                    }
                    // The result is replaced here and again at DeleteAllFiles. Messages from those
                    // results are carried into the final result.
                    result = _fileHelper.CreatePathFrom(Constants.AppDirs.IntAppDir, Constants.ReportsDir ?? "");
                    if (!result.Success) {
                        return result;
                    }
                    result = _fileHelper.DeleteAllFiles(_fileHelper.GetReportsPersoDir());
                    if (!result.Success) {
                        return result;
                    }
                    var localFolderPath = _fileHelper.GetReportsPersoDir();
                    foreach (var item in filesToDownload) {
                        // Only files are fetched; subdirectories are skipped.
                        if (!item.IsFile) {
                            continue;
                        }
                        var fileName = System.IO.Path.GetFileName(item.Path);
                        if (fileName is null) {
                            continue;
                        }
                        var localPath = System.IO.Path.Combine(localFolderPath, fileName);
                        await ftp.GetFileAsync(item.Path, localPath);
                    }
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
            // Reached only when the loop completes. Success is forced to true and the imported
            // message is appended.
            result.Success = true;
            result.AddMessage(Constants.ReprostPersoImported);
            return result;
        }

        /// <summary>
        /// Puts a test file into the login directory and reads back its modification time as the
        /// server's view of the current time. That time is formatted with FrmtDateVal into Data,
        /// then the file is downloaded and deleted. Every failure clears Data.
        /// </summary>
        public async Task<OperationResultsWithData> GetDtLocFtpServer() {
            var result = new OperationResultsWithData();
            try {
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(ResourceStrings.GetString(12558)));
                    var testFileName = ResourceStrings.GetString(13024);
                    await ftp.PutFileAsync(stream, testFileName);
                    var fileDate = await ftp.GetFileDateTimeAsync(testFileName);
                    result.Data = fileDate.ToString(Constants.FrmtDateVal);
                    // The downloaded copy is not inspected; it only proves the file can be read
                    // back.
                    var bkFile = new MemoryStream();
                    await ftp.GetFileAsync(testFileName, bkFile);
                    if (ftp.FileExists(testFileName)) {
                        await ftp.DeleteFileAsync(testFileName);
                    }
                    result.AddMessage(Constants.SuccessfulConnection);
                }
            } catch (Rebex.Net.ProxySocketException) {
                result.Data = null;
                result.Success = false;
                result.AddMessage(Constants.Unreachable);
            } catch (Rebex.Net.FtpException ex) {
                result.Data = null;
                result.Success = false;
                result.AddMessage(ex.Message);
            } catch (System.Exception ex) {
                result.Data = null;
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Synchronizes synthesis data and, when synchAll is true, templates and the metadata file,
        /// from the server into local folders. A successful run ends by recording a timestamp in
        /// prefs and in app settings. Any early return leaves the previous timestamp unchanged.
        /// </summary>
        public async Task<OperationResults> GetSyntheses(bool synchAll = true) {
            var result = new OperationResults();
            try {
                // The lowercased DataStorage is matched against Constants.DataStorageFtp, so that
                // constant must be lowercase to ever match. A null DataStorage goes to the default
                // branch.
                switch (_appSettings.DataStorage?.ToLower()) {
                    case Constants.DataStorageFtp:

                        // The local folders are created up front. CreateDirectory does nothing
                        // when a folder already exists.
                        Directory.CreateDirectory(_fileHelper.GetSynthDataDir());
                        if (synchAll) {
                            Directory.CreateDirectory(_fileHelper.GetSynthTemplDir());
                        }

                        var remoteSynthesesDir = _appSettings.RemoteDirectorySynthesesPath;

                        using (var ftp = new Ftp() {
                            Timeout = _appSettings.Timeout,
                            Encoding = System.Text.Encoding.UTF8
                        }) {
                            // This session connects to the server stored in prefs under
                            // PrefsServer, with an empty default. getFiles, called below, connects
                            // to _appSettings.Server instead.
                            await ftp.ConnectAsync(_prefs.GetString(Constants.PrefsServer, string.Empty), _appSettings.DefaultPort);
                            await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);

                            if (!ftp.DirectoryExists(remoteSynthesesDir)) {
                                result.Success = false;
                                result.AddMessage($"The directory '{remoteSynthesesDir}'" + Constants.RemoteFolderNotExist);
                                return result;
                            }
                            // Path.Combine builds the remote subfolder path with the platform's
                            // separator.
                            var remoteDataFolder = Path.Combine(remoteSynthesesDir, Constants.SynthDataFoler);
                            if (!ftp.DirectoryExists(remoteDataFolder)) {
                                result.Success = false;
                                result.AddMessage($"The directory '{remoteDataFolder}'" + Constants.RemoteFolderNotExist);
                                return result;
                            }
                            var localDataFolder = _fileHelper.GetSynthDataDir();
                            // Local data files are cleared before the download, so files removed
                            // on the server do not linger locally.
                            if (Directory.Exists(localDataFolder)) {
                                var resDelete = _fileHelper.DeleteAllFiles(localDataFolder);
                                if (!resDelete.Success) {
                                    result.AddMessage(resDelete.GetAllMessagesFormatted());
                                    result.Success = false;
                                    return result;
                                }
                            }
                            // A failed data download returns its own result, skipping the
                            // templates and the timestamp.
                            var resData = await getFiles(remoteDataFolder, localDataFolder);
                            if (!resData.Success) {
                                return resData;
                            }


                            // The template sync repeats the data steps for the templates
                            // subfolder. The metadata file is then downloaded into the syntheses
                            // directory, overwriting the local copy.
                            if (synchAll) {
                                var remoteTemplFolder = Path.Combine(remoteSynthesesDir, Constants.SynthTemplFoler);
                                if (!ftp.DirectoryExists(remoteTemplFolder)) {
                                    result.Success = false;
                                    result.AddMessage($"The directory '{remoteTemplFolder}'" + Constants.RemoteFolderNotExist);
                                    return result;
                                }
                                var localTemplFolder = _fileHelper.GetSynthTemplDir();
                                if (Directory.Exists(localTemplFolder)) {
                                    var resDelete = _fileHelper.DeleteAllFiles(localTemplFolder);
                                    if (!resDelete.Success) {
                                        result.AddMessage(resDelete.GetAllMessagesFormatted());
                                        result.Success = false;
                                        return result;
                                    }
                                }
                                var resTempl = await getFiles(remoteTemplFolder, localTemplFolder);
                                if (!resTempl.Success) {
                                    return resTempl;
                                }

                                await ftp.DownloadAsync(Path.Combine(remoteSynthesesDir, Constants.SynthMetaFilename),
                                       _fileHelper.GetSynthesesDir(),
                                       Rebex.IO.TraversalMode.MatchFilesShallow,
                                       Rebex.IO.TransferMethod.Copy,
                                       Rebex.IO.ActionOnExistingFiles.OverwriteAll);
                            }
                            // The same string goes to prefs and to the in-memory settings so both
                            // report the same last update.
                            var dateNowStr = DateTime.Now.ToString($"yyy/MM/dd HH:mm:ss.fff");
                            _prefs.SetString(Constants.PrefsSynthLastUpdateData, dateNowStr);
                            _appSettings.SynthLastUpdateData = dateNowStr;
                        }

                        break;

                    default:
                        result.Success = false;
                        result.AddMessage(Constants.DataStorageFlavorNoSupported);
                        break;
                }
            } catch (Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Performs a full round-trip: upload a fixed test file to the login directory, download it
        /// to memory, then delete it. Success is set false only in the catch blocks, and a proxy or
        /// socket failure is reported with a fixed message rather than the exception text.
        /// </summary>
        public async Task<OperationResults> TestConnection() {
            OperationResults result = new OperationResults();
            try {
                using (var ftp = new Ftp() { Timeout = _appSettings.Timeout, Encoding = System.Text.Encoding.UTF8 }) {
                    await ftp.ConnectAsync(_appSettings.Server, _appSettings.DefaultPort);
                    await ftp.LoginAsync(_appSettings.UserName, _appSettings.Password);
                    var backFileName = "File_test.txt";
                    var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Constants.TestConnection));
                    await ftp.PutFileAsync(stream, backFileName);
                    var bkFile = new MemoryStream();
                    await ftp.GetFileAsync(backFileName, bkFile);
                    // Deletion is guarded by FileExists so the test file is removed only when the
                    // server still lists it.
                    if (ftp.FileExists(backFileName)) {
                        await ftp.DeleteFileAsync(backFileName);
                    }
                    result.AddMessage(Constants.SuccessfulConnection);
                }
            } catch (Rebex.Net.ProxySocketException) {
                result.Success = false;
                result.AddMessage("Connection impossible, serveur injoignable");
            } catch (Rebex.Net.FtpException ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            } catch (System.Exception ex) {
                result.Success = false;
                result.AddMessage(ex.Message);
            }

            return result;
        }
    }
}
