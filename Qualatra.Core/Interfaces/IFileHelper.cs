/*
 * Contract that resolves the app's folders and file paths on the device: internal and external,
 * private and public, for the database, its backups, temporary logs, photos, custom reports, the
 * logo and syntheses. It also offers basic file operations that report OperationResults: checking
 * that a file exists, moving, copying and deleting files, and building a path under one of the
 * Constants.AppDirs folders.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface IFileHelper
    {
        string GetDbDir();
        string GetDbFullPath();
        string GetInternalPrivateAppDir();
        string GetLocLogoFullPathname();
        string GetFromAppDir(string filename);
        string GetExternalPrivateAppDir();
        string GetExternalPublicAppDir(string filename = null);
        string GetReportsPersoDir();
        string GetPhotoDir();
        string GetSynthesesDir();
        string GetSynthTemplDir();
        string GetSynthDataDir();
        string GetDbBackupDir(string filename = null);
        string GetTempLogDir();
        /// <summary>
        /// This is the only asynchronous member; all the path getters return at once.
        /// </summary>
        Task<bool> IsFileExist(string filename);
        OperationResults MoveFiles(IEnumerable<string> files, string destFolder);
        /// <summary>
        /// overwrite says whether an existing destination file may be replaced.
        /// </summary>
        OperationResults CopyFile(string srcfilename, string destFileName, bool overwrite);
        OperationResults DeleteFile(string filename);
        /// <summary>
        /// pattern, when given, narrows which files in the directory are deleted.
        /// </summary>
        OperationResults DeleteAllFiles(string directory, string pattern = null);
        OperationResults CreatePathFrom(Constants.AppDirs dir, string subPath);
    }
}
