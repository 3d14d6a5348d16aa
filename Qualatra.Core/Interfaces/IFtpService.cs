/*
 * Contract for the FTP exchange with the server: uploading files, receiving files and the list of
 * configurations, cleaning, moving and deleting remote data, testing the connection, and
 * downloading the logo, custom reports, syntheses and zipped photos. Every member is asynchronous
 * and returns OperationResults.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface IFtpService
    {
        /// <summary>
        /// When a remote file already exists, the default action is OverwriteOlder unless the
        /// caller picks another Constants.ActionToDoOnExistingFiles value.
        /// </summary>
        Task<OperationResults> UploadFiles(IEnumerable<string> files,
                                           Constants.ActionToDoOnExistingFiles actionToDoOnExistingFiles
                    = Constants.ActionToDoOnExistingFiles.OverwriteOlder);
        Task<OperationResults> ReceiveFiles();
        Task<OperationResults> CleanRemoteDataFolder();
        Task<OperationResults> DeleteFilesRemoteBruteFolder();
        Task<OperationResults> MoveBruteData();
        Task<OperationResults> GetLogoAsync();
        Task<OperationResults> GetReportsPerso();
        /// <summary>
        /// synchAll defaults to true.
        /// </summary>
        Task<OperationResults> GetSyntheses(bool synchAll = true);
        Task<OperationResults> TestConnection();
        Task<OperationResultsWithData> GetConfigsListEx();
        Task<OperationResults> ImportParamsFile(string configFile);
        Task<OperationResults> GetZipPhotos();
    }
}
