/*
 * Contract for the Dropbox exchange: signing in through a PKCE OAuth flow, testing the connection,
 * uploading a memory stream to a Dropbox path, and fetching received files, configuration files,
 * custom reports, the logo and zipped photos. All members but the sign-in are asynchronous and
 * return OperationResults, some of them with data.
 */
using System.IO;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface IDropBoxService
    {
        Task<OperationResults> ReceiveFiles();
        Task<OperationResults> DeleteFilesRemoteBruteFolder();
        Task<OperationResults> TestConnectionAsync();
        Task<OperationResultsWithData> UploadBinaryFileAsync(MemoryStream stream, string dropboxFilepath);
        Task<OperationResults> GetReportsPerso();
        Task<OperationResults> GetLogoAsync();
        Task<OperationResultsWithData> ReceiveConfigsFiles();
        Task<OperationResults> ImportParamsFile(string configFile);
        Task<OperationResults> GetZipPhotos();
        /// <summary>
        /// Unlike the other members, this one is synchronous.
        /// </summary>
        OperationResultsWithData DbxLogin(Dropbox.Api.PKCEOAuthFlow oAuthFlow);
    }
}
