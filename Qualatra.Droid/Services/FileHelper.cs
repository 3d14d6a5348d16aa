/*
 * Builds the app's file-system paths from three root folders captured at construction, and moves,
 * copies and deletes files and creates folders. The path getters build on each other: the database
 * file path is the internal root, then the database folder, then the file name, and the synthesis
 * folders sit under the external private root. Operations that touch the disk catch exceptions and
 * report them through an OperationResults, setting Success to false and adding the exception
 * message, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Webkit;
using Plugin.CurrentActivity;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;

namespace Qualatra.Droid.Services
{
    public class FileHelper : IFileHelper
    {
        #region members

        /// <summary>
        /// Roots are read once here. The getters below combine them on every call and never check
        /// the disk.
        /// </summary>
        private readonly string _internalAppRootDir;
        private readonly string _externalPrivateAppRootDir;
        private readonly string _externalPublicAppRootdir;
        
        #endregion

        public FileHelper()
        {
            _internalAppRootDir = Xamarin.Essentials.FileSystem.AppDataDirectory;
            // GetExternalFilesDir can return null when external storage is unavailable. The
            // null-conditional then leaves the root null, and Path.Combine on a null root throws
            // ArgumentNullException.
            _externalPrivateAppRootDir = Android.App.Application.Context.GetExternalFilesDir("")?.Path;
            _externalPublicAppRootdir = Android.App.Application.Context.GetExternalFilesDir("")?.Path;  
        }

        public string GetDbDir()
        {
            return Path.Combine(GetInternalPrivateAppDir(), Constants.DatabaseFolder);
        }

        public string GetDbFullPath()
        {
            return Path.Combine(GetDbDir(), Constants.DbFilename);
        }

        public string GetInternalPrivateAppDir()
        {
            return _internalAppRootDir;
        }

        public string GetLocLogoFullPathname()
        {
            return Path.Combine(GetInternalPrivateAppDir(), Constants.LogoName);
        }
        /// <summary>
        /// Throws ArgumentException on a null or empty name instead of returning the bare root.
        /// </summary>
        public string GetFromAppDir(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException();
            }

            return Path.Combine(_internalAppRootDir, filename);
        }

        public string GetExternalPrivateAppDir()
        {
            return _externalPrivateAppRootDir;
        }

        /// <summary>
        /// Without a filename the result is the app-named folder under the external root; with one,
        /// it is that folder plus the file.
        /// </summary>
        public string GetExternalPublicAppDir(string filename = null)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return Path.Combine(_externalPublicAppRootdir, Constants.Appname);
            }
            
            return Path.Combine(_externalPublicAppRootdir, Constants.Appname, filename);
            
        }

        public string GetReportsPersoDir()
        {
            return Path.Combine(_internalAppRootDir, Constants.ReportsDir);
        }

        public string GetPhotoDir()
        {
            return Path.Combine(GetExternalPrivateAppDir(), Constants.PhotoLocalPath);
        }
        
        public string GetSynthesesDir()
        {
            return Path.Combine(_externalPrivateAppRootDir, Constants.SynthRootFoler);
        }

        public string GetSynthTemplDir()
        {
            return Path.Combine(GetSynthesesDir(), Constants.SynthTemplFoler);
        }
        public string GetSynthDataDir()
        {
            return Path.Combine(GetSynthesesDir(), Constants.SynthDataFoler);
        }

        /// <summary>
        /// Same pattern one level deeper: the external public app folder, then the backup folder,
        /// then the optional file name.
        /// </summary>
        public string GetDbBackupDir(string filename = null)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return Path.Combine(GetExternalPublicAppDir(), Constants.BackupdbFolderName);
            }

            return Path.Combine(GetExternalPublicAppDir(), Constants.BackupdbFolderName, filename);
        }

        public string GetTempLogDir()
        {
            return Path.Combine(_externalPrivateAppRootDir, Constants.LocalDirectoryLogImportPath);
        }

        /// <summary>
        /// Synchronous existence check wrapped in an already completed task.
        /// </summary>
        public Task<bool> IsFileExist(string filename)
        {
            return Task.FromResult(File.Exists(filename));
        }

        public OperationResults MoveFiles(IEnumerable<string> files, string destFolder)
        {
            var results = new OperationResults();

            try
            {
                if (!Directory.Exists(destFolder))
                {
                    var folder = Directory.CreateDirectory(destFolder);

                    // Checks the returned folder's Exists flag to catch a creation that raised no
                    // exception but left no folder behind.
                    if (!folder.Exists)
                    {
                        results.AddMessage(Constants.UnkownPbCreateLogFile);
                        results.Success = false;
                        return results;
                    }
                }

                // Files are moved in order. If one throws, the remaining files are skipped and the
                // earlier ones stay moved.
                files.ForEach(file =>
                {
                    var fileInfo = new FileInfo(file);

                    var destFile = Path.Combine(destFolder, fileInfo.Name);

                    // An existing destination is deleted first because FileInfo.MoveTo without
                    // overwrite fails when the target exists.
                    if (File.Exists(destFile))
                    {
                        File.Delete(destFile);
                    }

                    fileInfo.MoveTo(destFile);
                });
            }
            catch (Exception ex)
            {
                results.AddMessage(ex.Message);
                results.Success = false;
            }

            return results;
        }

        public OperationResults CopyFile(string srcfilename, string destFileName, bool overwrite)
        {
            var results = new OperationResults();

            try
            {
                var path = Path.GetDirectoryName(destFileName);

                // Rejects the copy when HasValue finds no folder part in the destination path.
                if (!path.HasValue())
                {
                    results.AddMessage(Constants.InvalidFolderName);
                    results.Success = false;
                    return results;
                }

                if (!Directory.Exists(path))
                {
                    var folder = Directory.CreateDirectory(path);

                    if (!folder.Exists)
                    {
                        results.AddMessage(Constants.CreateFolderUnkownPb);
                        results.Success = false;
                        return results;
                    }
                }
                File.Copy(srcfilename, destFileName, overwrite);
            }
            catch (UnauthorizedAccessException)
            {
                results.Success = false;
                results.AddMessage(Constants.AppHasntRequiredPermission);
                return results;
            }
            catch (Exception ex)
            {
                results.AddMessage(ex.Message);
                results.Success = false;
                return results;
            }

            return results;
        }

        public OperationResults DeleteFile(string filename)
        {
            var results = new OperationResults();

            try
            {
                // File.Delete does not throw for a missing file, so that case still reports
                // success.
                File.Delete(filename);

                return results;
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);

                return results;
            }
        }

        public OperationResults DeleteAllFiles(string directory, string pattern = null)
        {
            var results = new OperationResults();

            try
            {
                var di = new DirectoryInfo(directory);

                FileInfo[] files;

                // With a pattern, only matching top-level files are removed and subfolders stay.
                // Without one, every file is removed.
                if (pattern != null)
                {
                    files = di.GetFiles(pattern, SearchOption.TopDirectoryOnly);
                }
                else
                {
                    files = di.GetFiles();
                }

                // A failure partway through leaves the earlier files deleted and returns the
                // exception message.
                foreach (var file in files)
                {
                    file.Delete();
                }

                // Subfolders are deleted recursively only when there is no pattern. The empty
                // array skips this loop otherwise.
                foreach (var dir in pattern == null ? di.GetDirectories() : Array.Empty<DirectoryInfo>())
                {
                    dir.Delete(true);
                }

                results.Success = true;
                results.AddMessage(Constants.AllFilesDeleted);

                return results;
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }
        }

        public OperationResults CreatePathFrom(Constants.AppDirs dir, string subPath)
        {
            var results = new OperationResults();

            try
            {
                // Splits the relative path into folder names after trimming the outer slashes. For
                // example, "/a/b/" gives ["a","b"], and the loop then creates root/a followed by
                // root/a/b.
                var pathSeg = subPath.Trim('/').Split('/');

                if (pathSeg.Length == 0)
                {
                    throw new ArgumentException("window.Localize.PathNoSeg", "target");
                }

                switch (dir)
                {
                    case Constants.AppDirs.IntAppDir:
                        // From here on, subPath holds the growing absolute path, because its
                        // segments have already been taken.
                        subPath = GetInternalPrivateAppDir();
                        break;

                    case Constants.AppDirs.ExtPrivDir:
                        subPath = GetExternalPrivateAppDir();
                        break;

                    case Constants.AppDirs.ExtPubDir:
                        subPath = GetExternalPublicAppDir();
                        break;

                    default:
                        // An enum value outside the three handled roots throws, and the catch
                        // reports its message.
                        throw new ArgumentOutOfRangeException("baseDir", dir, null);
                }

                for (var i = 0; i < pathSeg.Length; i++)
                {
                    subPath = Path.Combine(subPath, pathSeg[i]);

                    // CreateDirectory does nothing for an existing folder, so repeating the call
                    // with the same path still succeeds.
                    Directory.CreateDirectory(subPath);
                }
            }
            catch (Exception ex)
            {
                results.AddMessage(ex.Message);
                results.Success = false;
                return results;
            }

            return results;
        }
    }
}
