/*
 * Exports tiers records that are dirty and not yet sent as a JSON file, and uploads it with a
 * database file to FTP or Dropbox, depending on the configured storage. Synch drives the flow. The
 * private GetData builds an SnchData holding the JSON, a count and the ids. The base class's
 * asynchronous GetData overload then turns that JSON into the string that is uploaded. Only after
 * both uploads succeed does UpdateSentFlag mark the ids, so a failed run leaves them pending for
 * the next one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rebex.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces.Synch;
using Qualatra.Core.JsonEntities;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services.synch
{
    public class TiersSynchStrategy : BaseSynchStrategy<Tiers>, ITiersSynchStrategy
    {
        private readonly IDataService _dataService;
        private readonly IAppSettings settings;

        public TiersSynchStrategy(IDataService dataService, IAppSettings settings, ILicenseManager licenseManager, IDropBoxService dropBoxService)
            : base(dataService, licenseManager, settings, dropBoxService)
        {
            _dataService = dataService;
            this.settings = settings;
        }

        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            OperationResults result = new OperationResults();
            // When no tiers are pending, this call fails with the no-tiers message, so Synch
            // returns here with Success false rather than reaching the empty-Json check below.
            var dataResult = GetData(entitiesIds);

            if (!dataResult.Success)
            {
                result.AddMessage(dataResult.GetAllMessagesFormatted());
                result.Success = false;
                return result;
            }

            var dataToSynch = dataResult.Data as SnchData;

            if (dataToSynch == null)
            {
                // Returns without touching Success, so the result keeps its initial value.
                result.AddMessage(Constants.DataInvalid);
                return result;
            }

            if (string.IsNullOrEmpty(dataToSynch.Json))
            {
                result.AddMessage(Constants.SynchNoTiers);
                return result;
            }

            var jsonResults = await GetData(dataToSynch.Json);

            if (!jsonResults.Success)
            {
                result.AddMessage(jsonResults.GetAllMessagesFormatted());
                result.Success = false;
                return result;
            }

            // The string from the base overload is encoded as UTF-8 into one memory stream, which
            // either storage branch consumes.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes((string)jsonResults.Data);
            MemoryStream jsonStream = new MemoryStream(byteArray);

            try
            {
                var pathWithExt = GetFilename($"{Constants.TiersJsonFilename}", Constants.oExtTiers);

                // The null-conditional sends a missing DataStorage setting to the default branch,
                // and lowercasing means a match happens only if the case constants are lowercase.
                switch (Settings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:

                        using (var session = new Rebex.Net.Ftp())
                        {
                            try
                            {
                                session.Timeout = Settings.Timeout;
                                session.Encoding = System.Text.Encoding.UTF8;

                                //Get Data From FTP
                                await session.ConnectAsync(Settings.Server, Settings.DefaultPort);
                                await session.LoginAsync(Settings.UserName, Settings.Password);

                                //check if Directory exists
                                if (!session.DirectoryExists(Settings.RemoteDirectoryExportPath))
                                {
                                    // The result is replaced by the path-creation outcome; on
                                    // success the flow continues, and Success is set again after
                                    // the uploads.
                                    result = FtpHelper.CreatePath(session, Settings.RemoteDirectoryExportPath);

                                    if (!result.Success)
                                        return result;
                                }

                                //synch Tiers
                                await session.PutFileAsync(jsonStream, pathWithExt);

                                //Synch database
                                await session.PutFileAsync(GetDbFileStream(), JsonBddFilename);
                            }
                            catch (Rebex.Net.NetworkSessionException)
                            {
                                // Network session failures map to a connection message, while any
                                // other exception is reported with its own message below.
                                result.AddMessage(Constants.CheckConnection);
                                result.Success = false;
                                return result;
                            }
                            catch (Exception e)
                            {
                                result.AddMessage($"Synching Error : {e.Message}");
                                result.Success = false;
                                return result;
                            }
                        }
                        // Leaving the switch through break is the only way to reach the sent-flag
                        // update.
                        break;

                    case Constants.DataStorageDbx:

                        //synch Tiers
                        var uploadResults = await DropBoxService.UploadBinaryFileAsync(jsonStream, pathWithExt);
                        // Each Dropbox upload is checked, and the first failure returns its
                        // messages before anything is marked as sent.
                        if (!uploadResults.Success)
                        {
                            result.AddMessage(uploadResults.GetAllMessagesFormatted());
                            result.Success = false;
                            return result;
                        }

                        var uploadDatabaseResults = await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);
                        if (!uploadDatabaseResults.Success)
                        {
                            result.AddMessage(uploadDatabaseResults.GetAllMessagesFormatted());
                            result.Success = false;
                            return result;
                        }
                        break;

                    default:

                        // An unrecognised storage value returns without uploading or flagging
                        // anything.
                        result.Success = false;
                        result.AddMessage("Error while finding Storage system :  FTP or DropBox");

                        return result;
                }

                // The ids come from the export list, so caller-supplied ids are flagged even if
                // they were not in the pending filter.
                UpdateSentFlag(dataToSynch.LstIds);

                result.AddMessage($"{dataToSynch.Count} Tiers successsuly syched");
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.AddMessage(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Pending means not sent and dirty; starting from a true predicate lets each And narrow
        /// it, and an override can change the selection.
        /// </summary>
        protected virtual Expression<Func<Tiers, bool>> GetFilterPredicate()
        {
            Expression<Func<Tiers, bool>> predicate = PredicateBuilder.True<Tiers>();

            predicate = predicate.And(t => !t.IsSent);
            predicate = predicate.And(t => t.IsDirty);

            return predicate;
        }

        private OperationResultsWithData GetData(IList<int> entitiesIds)
        {
            var result = new OperationResultsWithData();

            try
            {
                List<ExpTiersJson> jsons = new List<ExpTiersJson>();

                var predicate = GetFilterPredicate();

                // Only ids are projected here; this list decides whether anything is pending and
                // is the default export list.
                List<int> lstTiersIds = _dataService.Get<Tiers>(predicate, true).Select(a => a.Id).ToList();

                // An empty pending list yields a failed result that still carries an SnchData with
                // empty Json and zero count.
                if (!lstTiersIds.Any())
                {
                    result.Success = false;
                    result.Data = new SnchData()
                    {
                        Json = string.Empty,
                        Count = 0
                    };
                    result.AddMessage(Constants.SynchNoTiers);

                    return result;
                }

                // A null argument exports every pending tier. A supplied list is used as given and
                // is not intersected with the pending ids.
                if (entitiesIds == null)
                {
                    entitiesIds = lstTiersIds;
                }

                int Count = 0;

                // Each id is loaded individually and mapped to the export shape, with OriginId
                // becoming TiersKey and the local Id becoming TiersScomPeKey.
                entitiesIds.ForEach(i =>
                {
                    var tier = _dataService.GetById<Tiers>(i);

                    jsons.Add(new ExpTiersJson
                    {
                        TiersKey = tier.OriginId,
                        TiersScomPeKey = tier.Id,
                        TiersCode = tier.Code,
                        TiersNom = tier.Nom,
                        TiersAdresse = tier.Adresse,
                        TiersTypeKey = tier.Type,
                        TiersTel = tier.Tel,
                        TiersFax = tier.Fax,
                        TiersLatitude = tier.Latitude,
                        TiersLongitude = tier.Longitude,
                        TiersSpecial = tier.IsSpecial,
                        VendeurKey = tier.VendeurId
                    });

                    // Count ends equal to the number of ids processed, e.g. three ids give Count
                    // 3.
                    Count++;
                });

                // This happens only when a non-null but empty id list was passed while pending
                // tiers exist; it gives NoDataToSynch instead of the no-tiers message.
                if (!jsons.Any())
                {
                    result.Success = false;

                    result.AddMessage(Constants.NoDataToSynch);

                    return result;
                }

                // This local settings object shadows the settings field and only configures how
                // dates in the JSON are formatted.
                var settings = new JsonSerializerSettings();

                settings.Converters.Add(new IsoDateTimeConverter()
                {
                    DateTimeFormat = Constants.FrmtDateVal
                });

                string Json = JsonConvert.SerializeObject(jsons, settings);

                var data = new SnchData()
                {
                    Json = Json,
                    Count = Count
                };
                // All exported ids are kept so that Synch can flag exactly these records after a
                // successful upload.
                data.LstIds.AddRange(entitiesIds);
                result.Data = data;

                result.Success = true;
                return result;
            }
            catch (Exception e)
            {
                // Any failure during loading or serialisation becomes a failed result carrying the
                // exception message, and no data is attached.
                result.Success = false;
                result.AddMessage(e.Message);
                return result;
            }
        }
    }
}
