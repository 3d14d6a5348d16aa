/*
 * Moves files between a Dropbox account and local app folders, and starts the PKCE OAuth sign-in
 * that provides the refresh token used for access. One lazily built DropboxClient, made from the
 * stored refresh token and app key, is shared by every remote call through the DbxClient property,
 * which returns null and shows a toast while no token is stored. Public operations first check
 * connectivity or the client and then hand off to private helpers that list a remote folder and
 * stream each file to disk. Results and errors come back as OperationResults objects holding a
 * success flag and messages, so most failures end up as messages.
 */
using Dropbox.Api;
using Dropbox.Api.Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Qualatra.Infrastructure.Interfaces;
using ConfigItem = Qualatra.Core.Entities.Extra.ConfigItem;
using Constants = Qualatra.Core.Helpers.Constants;
using IAppSettings = Qualatra.Core.IAppSettings;
using OperationResults = Qualatra.Core.Helpers.OperationResults;
using PropertyGroup = Dropbox.Api.FileProperties.PropertyGroup;
using WriteMode = Dropbox.Api.Files.WriteMode;

namespace Qualatra.Infrastructure.Services
{
    using System.IO;
    using Qualatra.Core.Extensions;
    using Qualatra.Core.Helpers;
    using Qualatra.Core.Services;

    public class DropBoxService : Qualatra.Core.Services.IDropBoxService
    {
        /// <summary>
        /// Stored preferences; DbxLogin writes the OAuth state value here.
        /// </summary>
        private readonly IPrefsService prefsService;
        /// <summary>
        /// Shows the toast raised by DbxClient when no refresh token is stored.
        /// </summary>
        private readonly INotifUserService notifUserService;
        /// <summary>
        /// Supplies the app key, the refresh token and the remote folder paths used by each
        /// operation.
        /// </summary>
        private readonly IAppSettings appSettings;
        /// <summary>
        /// Read by CheckConnection to decide whether remote work is attempted.
        /// </summary>
        private readonly IConnectivityService connectivityService;
        /// <summary>
        /// Resolves the local target folders and deletes local files before downloads.
        /// </summary>
        private readonly IFileHelper fileHelper;

        /// <summary>
        /// Cached client behind DbxClient; it stays null until a refresh token is present and is
        /// then reused by every later call.
        /// </summary>
        private DropboxClient dbxClient;

        public DropBoxService(IPrefsService prefsService,
            INotifUserService notifUserService,
            IAppSettings appSettings,
            IConnectivityService connectivityService, IFileHelper fileHelper)
        {
            this.prefsService = prefsService;
            this.notifUserService = notifUserService;
            this.appSettings = appSettings;
            this.connectivityService = connectivityService;
            this.fileHelper = fileHelper;
        }

        #region [Auth]
        /// <summary>
        /// Builds the Dropbox authorize URI for a PKCE flow and returns it in Data; the browser
        /// step and the token exchange are left to the caller. A null flow throws
        /// ArgumentNullException before the try block, so that case is not turned into a failed
        /// result. Any error while building the URI gives Success false with the exception message.
        /// </summary>
        public OperationResultsWithData DbxLogin(PKCEOAuthFlow oAuthFlow)
        {
            var opr = new OperationResultsWithData();
            if (oAuthFlow == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                // A fresh random state per sign-in, formatted "N" as 32 hex digits without
                // hyphens, is saved under Constants.OAuth2State so it can be compared with the
                // state echoed back on the redirect.
                var myGuid = Guid.NewGuid();
                var strState = myGuid.ToString("N");
                prefsService.SetString(Constants.OAuth2State, strState);
                // The flow asks for an authorization code with offline token access, which brings the refresh token the client needs.
                var authorizeUri = oAuthFlow.GetAuthorizeUri(OAuthResponseType.Code, this.appSettings.DbxAppKey, Constants.RedirectUri.ToString(), strState, tokenAccessType: TokenAccessType.Offline);
                opr.Success = true;
                opr.Data = authorizeUri;
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }
            return opr;
        }

        /// <summary>
        /// Builds the client on first use and caches it. If the refresh token is null or empty, it
        /// shows a "must connect" toast and returns null without caching, so each access repeats
        /// the toast until a token exists. Every caller checks for null and reports
        /// Constants.DbxClientNull.
        /// </summary>
        private DropboxClient DbxClient
        {
            get
            {
                if (this.dbxClient == null)
                {
                    if (string.IsNullOrEmpty(this.appSettings.DbxRefreshToken))
                    {
                        this.notifUserService.DisplayToast(Constants.DbxTitle, Constants.MustConnectDbxAccount, Constants.NotifType.NtProblem,
                            Constants.ToastPos.Bottom);
                        return null;
                    }

                    // The client is built from the refresh token and app key rather than from an
                    // access token.
                    this.dbxClient = new DropboxClient(this.appSettings.DbxRefreshToken, this.appSettings.DbxAppKey);
                }

                return this.dbxClient;
            }
        }
        #endregion

        #region[Private]

        /// <summary>
        /// Turns the connectivity flag into a result: Success false with
        /// Constants.TitleDisconnectedState when offline, otherwise Success true with no message.
        /// </summary>
        private OperationResults CheckConnection()
        {
            var opr = new OperationResults();
            var isConnected = this.connectivityService.IsConnected;
            if (!isConnected)
            {
                opr.Success = false;
                opr.AddMessage(Constants.TitleDisconnectedState);
            }
            else
            {
                opr.Success = true;
            }

            return opr;
        }
        #endregion

        #region[Params]

        /// <summary>
        /// Replaces the contents of the local import folder with the files of the remote import
        /// folder. When the folder exists, only its top-level files are deleted and its subfolders
        /// are kept. Otherwise it is created, and a failed creation returns early. A connectivity
        /// failure returns the CheckConnection result unchanged.
        /// </summary>
        public async Task<OperationResults> ReceiveFiles()
        {
            var checkConnection = this.CheckConnection();
            if (!checkConnection.Success)
            {
                return checkConnection;
            }

            var localDir = Constants.LocalDirectoryImportPath;
            var folderName = this.fileHelper.GetFromAppDir(localDir);
            if (Directory.Exists(folderName))
            {
                // Existing files are removed first, so the folder afterwards holds only what this
                // download writes.
                Directory.GetFiles(folderName).ForEach(File.Delete);
            }
            else
            {
                var di = Directory.CreateDirectory(folderName);
                if (!di.Exists)
                {
                    checkConnection.AddMessage(Constants.PbWhenCreateFolder + folderName);
                    checkConnection.Success = false;
                    return checkConnection;
                }
            }

            // A null client or a failed download is reported by the helper's own result, which is
            // returned as is.
            return await this.DownloadFilesRecursiveAsync(this.appSettings.RemoteDirectoryImportPath, folderName);
        }

        /// <summary>
        /// Lists the remote configs folder and returns one ConfigItem per file in Data. Folders are
        /// skipped. For "/configs/site-a.json" the item has FileName "site-a" and FileNamePath
        /// "/configs/site-a.json". An empty listing gives Success false, null Data and
        /// Constants.NoData. Offline, a null client and exceptions also give Success false.
        /// </summary>
        public async Task<OperationResultsWithData> ReceiveConfigsFiles()
        {
            var opr = new OperationResultsWithData();
            var configsColl = new List<ConfigItem>();
            try
            {
                var connectionCheck = this.CheckConnection();

                if (!connectionCheck.Success)
                {
                    opr.Success = false;
                    opr.Data = null;
                    opr.AddMessage(Constants.TitleDisconnectedState);
                    return opr;
                }

                var client = this.DbxClient;

                if (client == null)
                {
                    opr.Success = false;
                    opr.Data = null;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var list = await client.Files.ListFolderAsync(this.appSettings.RemoteDirectoryConfigsPath);

                // Only the entries returned by this single listing call are read.
                foreach (var item in list.Entries.Where(i => i.IsFile))
                {
                    var file = (FileMetadata)item;
                    configsColl.Add(new ConfigItem{
                        FileName = Path.GetFileNameWithoutExtension(file.PathLower),
                        FileNamePath = file.PathLower
                    });
                }

                // The success branch returns here, so the NoData message below is added only when
                // no file was found.
                if (configsColl.Any())
                {
                    opr.Success = true;
                    opr.Data = configsColl;
                    return opr;
                }
                else
                {
                    opr.Success = false;
                }

                opr.Data = null;
                opr.AddMessage(Constants.NoData);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }

            return opr;
        }

        /// <summary>
        /// Wraps CheckConnection and, when offline, copies its messages as one formatted string
        /// into a new result. When online, the new result is returned without setting Success.
        /// </summary>
        private OperationResults ValidateConnection()
        {
            var opr = new OperationResults();
            var res = this.CheckConnection();
            if (!res.Success)
            {
                opr.Success = false;
                opr.AddMessage(res.GetAllMessagesFormatted());
                return opr;
            }

            return opr;
        }

        /// <summary>
        /// Downloads one remote file, given by its remote path, into the external private app
        /// folder, keeping its file name. An offline check returns the ValidateConnection result
        /// before any client use.
        /// </summary>
        public async Task<OperationResults> ImportParamsFile(string configFile)
        {
            var opr = new OperationResults();
            try
            {
                // opr is replaced by the validation result, so the exception handler below writes
                // into that object.
                opr = this.ValidateConnection();

                if (!opr.Success)
                {
                    return opr;
                }

                return await this.DownloadFileAsync(configFile, this.fileHelper.GetExternalPrivateAppDir());
            }
            catch (Exception e)
            {
               opr.Success = false;
               opr.AddMessage(e.Message);
            }

            return opr;
        }
        /// <summary>
        /// Deletes every file directly inside the remote import folder, one DeleteV2Async call at a
        /// time; folders are skipped. No connectivity check is made first. An exception stops the
        /// loop and keeps the deletions already done, returning the exception message with Success
        /// false.
        /// </summary>
        public async Task<OperationResults> DeleteFilesRemoteBruteFolder()
        {
            var opr = new OperationResults();

            try
            {
                var client = DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var listArgs = await client.Files.ListFolderAsync(this.appSettings.RemoteDirectoryImportPath);
                foreach (var entry in listArgs.Entries)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    await client.Files.DeleteV2Async(entry.PathLower);
                }

                opr.Success = true;
                opr.AddMessage(Constants.AllFilesDeletedSuccessfully);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }
            return opr;
        }

        #endregion

        #region[Photos]

        /// <summary>
        /// Clears local .zip files from the photo folder, creating the folder if needed, and then
        /// downloads only the remote photo-folder files whose extension equals
        /// Constants.ZipFileExt. A failed local delete stops before any download and returns the
        /// delete messages.
        /// </summary>
        public async Task<OperationResults> GetZipPhotos()
        {
            var opr = new OperationResults();

            try
            {
                var localDir = Constants.PhotoLocalPath;
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var folderName = this.fileHelper.GetFromAppDir(localDir);
                if (!Directory.Exists(folderName))
                {
                    var di = Directory.CreateDirectory(folderName);
                    if (!di.Exists)
                    {
                        opr.AddMessage(Constants.PbWhenCreateFolder + folderName);
                        opr.Success = false;
                        return opr;
                    }
                }

                // Only .zip files are removed locally; other files in the folder stay and may be
                // overwritten by downloads with the same name.
                const string filterPattern = "*.zip";
                var allDeleted = this.fileHelper.DeleteAllFiles(folderName, filterPattern);

                if (!allDeleted.Success)
                {
                    opr.AddMessage(allDeleted.GetAllMessagesFormatted());
                    opr.Success = false;
                    return opr;
                }

                // The extension filter is compared exactly with Path.GetExtension of the
                // lowercased remote path, for example ".zip" for "/photos/set.zip".
                return await this.DownloadFilesRecursiveAsync(this.appSettings.RemoteDirectoryPhotoPath, folderName, Constants.ZipFileExt);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }

            return opr;
        }
        #endregion

        #region[Async]

        /// <summary>
        /// Downloads every file in the remote photo folder into the local photo folder, creating
        /// that folder if it is missing, with no extension filter. Local files are not cleared
        /// first, so same-named files are overwritten and others remain.
        /// </summary>
        public async Task<OperationResults> GetPhotos()
        {
            var opr = new OperationResults();

            try
            {
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var localDir = this.fileHelper.GetPhotoDir();
                if (!Directory.Exists(localDir))
                {
                    var di = Directory.CreateDirectory(localDir);
                    if (!di.Exists)
                    {
                        opr.AddMessage(Constants.PbWhenCreateFolder + localDir);
                        opr.Success = false;
                        return opr;
                    }
                }

                return await this.DownloadFilesRecursiveAsync(this.appSettings.RemoteDirectoryPhotoPath, localDir);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }

            return opr;
        }


        /// <summary>
        /// Probes the account by listing the root folder, where "" is the Dropbox root path.
        /// Success adds Constants.SuccessfulConnection without setting Success, and any API or
        /// network exception becomes the failure message.
        /// </summary>
        public async Task<OperationResults> TestConnectionAsync()
        {
            var opr = new OperationResults();
            try
            {
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                await client.Files.ListFolderAsync("");
                opr.AddMessage(Constants.SuccessfulConnection);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }

            return opr;
        }

        /// <summary>
        /// Uploads the stream to dropboxFilepath, deleting any existing file at that path first,
        /// and returns the upload metadata in Data. A rate-limit response waits for the time the
        /// server asks and tries again, for at most 30 passes. A socket error returns
        /// Constants.CheckConnection, and any other exception ends at once with its message. The
        /// caller keeps ownership of the stream; it is not disposed here.
        /// </summary>
        public async Task<OperationResultsWithData> UploadBinaryFileAsync(MemoryStream stream, string dropboxFilepath)
        {
            var opr = new OperationResultsWithData();

            var connectionCheck = this.CheckConnection();
            if (!connectionCheck.Success)
            {
                opr.Success = false;

                opr.AddMessage(Constants.TitleDisconnectedState);

                return opr;
            }

            var client = this.DbxClient;

            if (client == null)
            {
                opr.Success = false;
                opr.Data = null;
                opr.AddMessage(Constants.DbxClientNull);

                return opr;
            }

            var retryCount = 0;
            while (retryCount < 30)
            {
                try
                {
                    // Runs on every pass, so a file created between passes is deleted again before
                    // the next upload.
                    var existingCheck = await this.ExistsAsync(dropboxFilepath);

                    if (existingCheck)
                    {
                        // A failed delete stops the upload and returns the delete messages instead
                        // of trying to overwrite.
                        var deleteRes = await this.DeleteFileAsync(dropboxFilepath);

                        if (!deleteRes.Success)
                        {
                            opr.Success = false;
                            opr.Data = null;
                            opr.AddMessage(deleteRes.GetAllMessagesFormatted());
                            return opr;
                        }
                    }

                    // The same stream is passed on every retry pass; it is rewound after a
                    // rate-limited pass.
                    var response =
                        await client.Files.UploadAsync(dropboxFilepath, WriteMode.Overwrite.Instance, false, null,
                            false, null, false, null, stream);

                    opr.Success = true;
                    opr.Data = response;
                    return opr;
                }
                catch (RateLimitException rLimit)
                {
                    // RetryAfter is in seconds and Task.Delay takes milliseconds, so a value of 5
                    // waits 5000 ms. Rewinding afterwards lets the next pass send the stream from
                    // its first byte.
                    await Task.Delay(rLimit.RetryAfter * 1000);
                    stream.Seek(0, SeekOrigin.Begin);
                }
                catch (SocketException)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.CheckConnection);

                    return opr;
                }
                catch (Exception e)
                {
                    opr.Success = false;
                    opr.AddMessage(e.Message);
                    opr.Data = null;
                    return opr;
                }

                // Reached only after a rate-limit catch; every other path returns from inside the
                // loop.
                retryCount++;
            }

            opr.Success = false;
            opr.AddMessage("Nombre de tentative dépasser, expérience failed 3 retries");
            opr.Data = null;

            return opr;
        }


        /// <summary>
        /// Reports whether a remote path exists by asking for its metadata: true when the call
        /// succeeds, false when there is no client or the error message matches a not-found text.
        /// Any other error is written to the console and rethrown wrapped, carrying the original
        /// inner exception, so callers such as UploadBinaryFileAsync see it in their general catch.
        /// </summary>
        public async Task<bool> ExistsAsync(string path)
        {
            var client = this.DbxClient;
            if (client == null)
            {
                return false;
            }

            try
            {
                var arg = new GetMetadataArg(path);

                await client.Files.GetMetadataAsync(arg);
            }
            catch (Exception exc)
            {
                // The not-found decision rests on message text, so an API error with different
                // wording goes to the rethrow below.
                if (exc.Message.Contains("Specified a delete path that does not exist") || exc.Message.Contains("not_found"))
                {
                    return false;
                }

                Console.WriteLine(exc.Message);
                throw new Exception("Unexpected error MidetiaDropBoxService.ExistsAsync" + exc, exc.InnerException);
            }

            return true;
        }
        /// <summary>
        /// Deletes one remote file or folder path with DeleteV2Async. On success the result's
        /// Success is left as created; a missing client or any exception sets it false with a
        /// message.
        /// </summary>
        public async Task<OperationResults> DeleteFileAsync(string path)
        {
            var opr = new OperationResults();
            try
            {
                var dbxClient = this.DbxClient;
                if (dbxClient == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var arg = new DeleteArg(path);

                await dbxClient.Files.DeleteV2Async(arg);
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }

            return opr;
        }
        /// <summary>
        /// Downloads the .pdf files of the remote reports folder into the local reports folder, one
        /// file at a time. Per-file download results are ignored, so a failed file does not stop
        /// the loop or change the returned result. Only listing or connectivity errors are
        /// reported.
        /// </summary>
        public async Task<OperationResults> GetReportsPerso()
        {
            var opr = new OperationResults();

            try
            {
                var connectionCheck = this.CheckConnection();
                if (!connectionCheck.Success)
                {
                    return connectionCheck;
                }

                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var localDir = this.fileHelper.GetReportsPersoDir();

                var list = await client.Files.ListFolderAsync(this.appSettings.RemoteDirectoryReportsPath);
                foreach (var item in list.Entries.Where(i => i.IsFile))
                {
                    var file = (FileMetadata)item;
                    //Filtrage du type des fichiers (pdf)
                    if (!(file.PathLower.EndsWith(".pdf") || file.PathLower.EndsWith(".PDF")))
                    {
                        continue;
                    }

                    await this.DownloadFileAsync(file.PathLower, localDir);
                }
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }
            return opr;
        }

        /// <summary>
        /// Downloads the fixed file "logo-png.png" from the remote reports folder to the local logo
        /// path given by the file helper, returning DownloadLogoAsync's result.
        /// </summary>
        public async Task<OperationResults> GetLogoAsync()
        {
            var opr = new OperationResults();

            try
            {
                return await this.DownloadLogoAsync(this.appSettings.RemoteDirectoryReportsPath + "/logo-png.png", this.fileHelper.GetLocLogoFullPathname());

            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
            }
            return opr;
        }

        #endregion

        #region[Private methods]

        /// <summary>
        /// Lists one remote folder and writes each file entry to localDir under its original-case
        /// name, overwriting any existing local file. Folder entries are skipped, so subfolders are
        /// not descended into. An empty extension downloads every file; otherwise only exact
        /// extension matches are downloaded. The first exception stops the loop, and files already
        /// written stay on disk.
        /// </summary>
        private async Task<OperationResults> DownloadFilesRecursiveAsync(string remoteDirectory, string localDir, string extension = "")
        {
            var opr = new OperationResults();
            try
            {
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                var list = await client.Files.ListFolderAsync(remoteDirectory);

                foreach (var item in list.Entries)
                {
                    if (item.IsFile)
                    {
                        var file = (FileMetadata)item;
                        // The two branches below differ only in the extension filter; both stream
                        // the response body straight to a new local file.
                        if (string.IsNullOrEmpty(extension))
                        {
                            var filePath = Path.Combine(localDir, file.Name);
                            using (var response = await client.Files.DownloadAsync(file.PathLower))
                            await using (var responseStream = await response.GetContentAsStreamAsync())
                            await using (var fs = File.Create(filePath))
                            {
                                await responseStream.CopyToAsync(fs);
                            }
                        }
                        else
                        {
                            // GetExtension keeps the leading dot and works on the lowercased path,
                            // so "/photos/a.ZIP" yields ".zip".
                            var fileExt = Path.GetExtension(file.PathLower);
                            if (fileExt != extension)
                                continue;
                            var filePath = Path.Combine(localDir, file.Name);
                            using (var response = await client.Files.DownloadAsync(file.PathLower))
                            await using (var responseStream = await response.GetContentAsStreamAsync())
                            await using (var fs = File.Create(filePath))
                            {
                                await responseStream.CopyToAsync(fs);
                            }
                        }
                    }
                }
                // Reached only after every listed entry is handled; the message is a resource key,
                // not display text.
                opr.Success = true;
                opr.AddMessage("MidetiaResourceProvider.Sync.DropboxFilesCopiedSuccessfully");
                return opr;

            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
                return opr;
            }
        }

        /// <summary>
        /// Downloads one remote file into localDir under the remote file name, creating localDir
        /// when missing and overwriting any existing file. Success returns the message "File
        /// downloaded successfully".
        /// </summary>
        private async Task<OperationResults> DownloadFileAsync(string remoteFilePath, string localDir)
        {
            var opr = new OperationResults();
            try
            {
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                using (var response = await client.Files.DownloadAsync(remoteFilePath))
                await using (var responseStream = await response.GetContentAsStreamAsync())
                {
                    // With localDir "" and remote "/cfg/a.json" the path is "a.json" with no
                    // directory part, which fails the check below with Constants.DataCannotBeNull
                    // after the download has already been opened.
                    var filePath = Path.Combine(localDir, Path.GetFileName(remoteFilePath));
                    var directory = Path.GetDirectoryName(filePath);
                    if (string.IsNullOrEmpty(directory))
                    {
                        opr.Success = false;
                        opr.AddMessage("DownloadFileAsync: " + Constants.DataCannotBeNull);
                        return opr;
                    }

                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // FileMode.Create truncates an existing file, so a shorter download leaves no
                    // trailing bytes.
                    await using (var fs = File.Open(filePath, FileMode.Create))
                    {
                        await responseStream.CopyToAsync(fs);
                    }
                }

                opr.Success = true;
                opr.AddMessage("File downloaded successfully");
                return opr;
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
                return opr;
            }
        }

        /// <summary>
        /// Same streaming as DownloadFileAsync, but it writes to a full local file path, so the
        /// local name may differ from the remote one. The parent folder is created when missing,
        /// and a path with no directory part fails before anything is written.
        /// </summary>
        private async Task<OperationResults> DownloadLogoAsync(string remoteFilePath, string localFilePath)
        {
            var opr = new OperationResults();
            try
            {
                var client = this.DbxClient;
                if (client == null)
                {
                    opr.Success = false;
                    opr.AddMessage(Constants.DbxClientNull);
                    return opr;
                }

                using (var response = await client.Files.DownloadAsync(remoteFilePath))
                await using (var responseStream = await response.GetContentAsStreamAsync())
                {
                    var directory = Path.GetDirectoryName(localFilePath);
                    if (string.IsNullOrEmpty(directory))
                    {
                        opr.Success = false;
                        opr.AddMessage("DownloadLogoAsync: " + Constants.DataCannotBeNull);
                        return opr;
                    }

                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    await using (var fs = File.Open(localFilePath, FileMode.Create))
                    {
                        await responseStream.CopyToAsync(fs);
                    }
                }

                opr.Success = true;
                opr.AddMessage("Logo downloaded successfully");
                return opr;
            }
            catch (Exception e)
            {
                opr.Success = false;
                opr.AddMessage(e.Message);
                return opr;
            }
        }

        #endregion
    }
}
