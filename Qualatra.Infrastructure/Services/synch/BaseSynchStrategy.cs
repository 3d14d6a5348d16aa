/*
 * Base for synchronisation strategies over entities that can be flagged as sent. It builds export
 * paths under the remote export directory and turns plain payload text into upload data. That data
 * is refused when the license check fails and is encrypted with a license-derived key when
 * SecureSynch is on. It also builds a small JSON stream describing the database and marks uploaded
 * entities as sent through the data service.
 */
#region Usings

using System.IO;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using static Qualatra.Core.Helpers.Constants.NotifType;
using static Qualatra.Core.Helpers.Constants.ToastPos;

#endregion

namespace Qualatra.Infrastructure.Services.synch
{
    public class BaseSynchStrategy<T> where T: IEntityEx, ISentable
    {
        private readonly IDataService _dataService;
        protected readonly ILicenseManager LicenseManager;
        protected readonly IAppSettings Settings;
        protected readonly IDropBoxService DropBoxService;

        /// <summary>
        /// Has no timestamp, unlike GetFilename, so every database JSON export goes to the same
        /// path.
        /// </summary>
        protected string JsonBddFilename => Path.Combine(Settings.RemoteDirectoryExportPath ,  $"{DbConstants.BddFileNameJson}");
            

        public BaseSynchStrategy(IDataService dataService,
            ILicenseManager licenseManager,
            IAppSettings settings, IDropBoxService dropBoxService)
        {
            _dataService = dataService;
            LicenseManager = licenseManager;
            Settings = settings;
            DropBoxService = dropBoxService;
        }

        protected void UpdateSentFlag(System.Collections.Generic.IList<int> entitiesIds)
        {
            _dataService.UpdateSentStatus<T>(true, entitiesIds);
        }

        protected string GetFilename(string prefix, string fileExt)
        {
            // For example, prefix "x" and extension ".json" give "x" plus AppendTimeStamp's suffix
            // and ".json", under RemoteDirectoryExportPath.
            return Path.Combine(Settings.RemoteDirectoryExportPath, $"{prefix.AppendTimeStamp()}{fileExt}");
        }

        protected async Task<OperationResultsWithData> GetData(string plainData)
        {
            var result = new OperationResultsWithData();
            if (!await LicenseManager.IsLicValid())
            {
                result.Success = false;
                result.AddMessage(Constants.InvalidLicense);
                return result;
            }

            // The key is rebuilt from the current license summary on every call.
            string data = Settings.SecureSynch ? EncryptX.Encrypt(GetCryptedKey(), plainData) : plainData;
           
            result.Data = data;
            return result;
        }

        private string GetCryptedKey()
        {
            var liceInfos = LicenseManager.LicenseSummary();
            return $"_rallevik_tech_{liceInfos.Em}{liceInfos.Index}";
        }


        protected MemoryStream GetDbFileStream()
        {
            var liceInfos = LicenseManager.LicenseSummary();
            var liceKeyName = $"{liceInfos.Em}{liceInfos.Index}";
            // Produces {"dbid": "<BddId>","c": "<Em><Index>"}; the doubled braces and quotes stand
            // for literal characters in these verbatim interpolated strings.
            string fileContent = $@"{{ ""dbid"": ""{Settings.BddId}""," + $@"""c"": ""{liceKeyName}""}}";
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(fileContent));
        }
    }
}
