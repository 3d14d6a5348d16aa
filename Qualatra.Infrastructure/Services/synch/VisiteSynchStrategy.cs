/*
 * Collects visits that are not yet sent, turns them into JSON and passes that JSON through the
 * base class's GetData. The resulting text is uploaded together with a database file, over FTP or
 * to Dropbox, and the visits are then marked as sent. Synch drives the flow: BuildSynchData
 * applies GetFilterPredicate and builds the payload, then Synch uploads it and calls
 * UpdateSentFlag. A visit is flagged only after both uploads succeed. Every outcome, including
 * failures and exceptions, comes back as an OperationResults with messages instead of a thrown
 * error.
 */
using App.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rebex.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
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
    /// <summary>
    /// Relies on the base class for Settings, DropBoxService, GetData, GetFilename,
    /// GetDbFileStream, JsonBddFilename and UpdateSentFlag.
    /// </summary>
    public class VisiteSynchStrategy : BaseSynchStrategy<Visite>, IVisiteSynchStrategy
    {
        private readonly IDataService _dataService;

        public VisiteSynchStrategy(IDataService dataService, IAppSettings settings, ILicenseManager licenseManager, IDropBoxService dropBoxService) : base(dataService, licenseManager, settings, dropBoxService)
        {
            _dataService = dataService;
        }

        /// <summary>
        /// A null entitiesIds sends every unsent visit. Success is set true only after the upload
        /// and UpdateSentFlag, and each earlier exit returns the messages gathered so far.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            var dataResults = new OperationResults();
            var genData = BuildSynchData(entitiesIds);
            if (!genData.Success)
            {
                dataResults.AddMessage(genData.GetAllMessagesFormatted());
                dataResults.Success = false;
                return dataResults;
            }
            // If Data is not a SnchData, the method returns with DataInvalid but does not set
            // Success here.
            var snchData = genData.Data as SnchData;
            if (snchData == null)
            {
                dataResults.AddMessage(Constants.DataInvalid);
                return dataResults;
            }

            // This branch is not reached when there are no unsent visits, because BuildSynchData
            // then reports Success false and the first check returns first.
            if (string.IsNullOrEmpty(snchData.Json))
            {
                dataResults.AddMessage(Constants.SynchNoVisites);
                return dataResults;
            }
            var getDataResult = await GetData(snchData.Json);
            if (!getDataResult.Success)
            {
                dataResults.AddMessage(getDataResult.GetAllMessagesFormatted());
                dataResults.Success = false;
                return dataResults;
            }
            // The cast expects GetData to return a string; it runs before the try, so a failed
            // cast reaches the caller.
            var bytes = Encoding.UTF8.GetBytes((string)getDataResult.Data);
            var stream = new MemoryStream(bytes);
            try
            {
                // Passes a timestamp pattern and the visit extension, so each upload gets its own
                // name.
                var filename = GetFilename("yyyy-MM-dd_HH-mm-ss", Constants.oExtVis);
                switch (Settings.DataStorage?.ToLower())
                {
                    // DataStorage picks the target: DataStorageFtp or DataStorageDbx. Any other
                    // value fails without sending anything or marking any visit as sent.
                    case Constants.DataStorageFtp:
                        using (var client = new Ftp())
                        {
                            try
                            {
                                client.Timeout = Settings.Timeout;
                                client.Encoding = Encoding.UTF8;
                                // The connection must be open before LoginAsync, and the login
                                // must succeed before the directory check and the uploads.
                                await client.ConnectAsync(Settings.Server, Settings.DefaultPort);
                                await client.LoginAsync(Settings.UserName, Settings.Password);
                                if (!client.DirectoryExists(Settings.RemoteDirectoryExportPath))
                                {
                                    // A missing export directory is created first; if that fails,
                                    // CreatePath's own result replaces dataResults and is
                                    // returned.
                                    dataResults = FtpHelper.CreatePath(client, Settings.RemoteDirectoryExportPath);
                                    if (!dataResults.Success)
                                        return dataResults;
                                }
                                // The visit file goes up before the database file; if the second
                                // upload throws, the first stays on the server and no visit is
                                // flagged.
                                await client.PutFileAsync(stream, filename);
                                await client.PutFileAsync(GetDbFileStream(), JsonBddFilename);
                            }
                            catch (NetworkSessionException)
                            {
                                // Network session failures get the connection-check message, while
                                // any other error falls to the general handler below with its
                                // text.
                                dataResults.AddMessage(Constants.CheckConnection);
                                dataResults.Success = false;
                                return dataResults;
                            }
                            catch (Exception ex)
                            {
                                dataResults.AddMessage("Probleme d'enregistrement." + ex.Message);
                                dataResults.Success = false;
                                return dataResults;
                            }
                        }
                        break;
                    // Same two uploads in the same order as FTP, each checked through its returned
                    // result instead of exceptions.
                    case Constants.DataStorageDbx:
                        var uploadVisiteResult =
                            await DropBoxService.UploadBinaryFileAsync(stream, filename);
                        if (!uploadVisiteResult.Success)
                        {
                            dataResults.AddMessage(uploadVisiteResult.GetAllMessagesFormatted());
                            dataResults.Success = false;
                            return dataResults;
                        }
                        var uploadDbResult =
                            await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);
                        if (!uploadDbResult.Success)
                        {
                            dataResults.AddMessage(uploadDbResult.GetAllMessagesFormatted());
                            dataResults.Success = false;
                            return dataResults;
                        }
                        break;
                    default:
                        dataResults.Success = false;
                        dataResults.AddMessage("Invalid data storage setup. Please check Data configuration");
                        return dataResults;
                }
                // Runs only after both uploads succeed in either branch, so a failed upload leaves
                // the visits unsent for the next run.
                UpdateSentFlag(snchData.LstIds);
                dataResults.AddMessage($"{snchData.Count} visites transfered");
                dataResults.Success = true;
                return dataResults;
            }
            catch (Exception ex)
            {
                dataResults.Success = false;
                dataResults.AddMessage(ex.Message);
                return dataResults;
            }
        }

        /// <summary>
        /// Builds x =&gt; !x.IsSent by hand, getting the IsSent getter through reflection with
        /// public and non-public binding flags, and ANDs it onto an always-true start; subclasses
        /// may override to narrow the filter.
        /// </summary>
        protected virtual Expression<Func<Visite, bool>> GetFilterPredicate()
        {
            var predicate = PredicateBuilder.True<Visite>();
            var expression1 = Expression.Parameter(typeof(Visite), "x");
            var condition3 = Expression.Not(Expression.Property(expression1,
                typeof(Visite).GetMethod("get_IsSent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new Type[] { },
                    null)));
            var lambda3 =
                Expression.Lambda<Func<Visite, bool>>(condition3, expression1);
            return PredicateBuilder.And(predicate, lambda3);
        }

        /// <summary>
        /// Returns SnchData holding the JSON, the visit count and the ids to flag; any exception
        /// becomes a failed result carrying its message.
        /// </summary>
        private OperationResultsWithData BuildSynchData(IList<int> entitiesIds)
        {
            var jsonVisites = new List<VisiteJson>();
            var dataResults = new OperationResultsWithData();
            try
            {
                var predicate = GetFilterPredicate();
                // Only the ids are read here; the full visits and their Tiers are loaded one by
                // one below.
                var ids = _dataService.Get(predicate, true).Select(x => x.Id).ToList();
                // No unsent visits means Success false with an empty SnchData, so Synch reports
                // this as a failure carrying SynchNoVisites.
                if (!ids.Any())
                {
                    dataResults.Success = false;
                    dataResults.Data = new SnchData()
                    {
                        Json = string.Empty,
                        Count = 0
                    };
                    dataResults.AddMessage(Constants.SynchNoVisites);
                    return dataResults;
                }
                if (entitiesIds == null)
                {
                    // A caller's list is used as is, without being checked against these unsent
                    // ids.
                    entitiesIds = ids;
                }
                var count = 0;
                entitiesIds.ForEach(id =>
                {
                    // Loads each visit with its Tiers included; a missing visit throws when read
                    // and ends in the catch below.
                    var visite = _dataService.GetById<Visite>(id, x => x.Tiers);
                    var visiteJson = new VisiteJson()
                    {
                        VisiteScomPeKey = visite.Id,
                        VisiteLatitude = visite.Latitude,
                        VisiteLongitude = visite.Longitude,
                        VisiteDate = visite.Date.ToString(ResourceStrings.GetString(2547)),
                        VisiteRmqs = visite.Rmq,
                        VisiteResult = visite.StatutVisite?.Id ?? 0,
                        VisiteVendeurKey = visite.VendeurId
                    };
                    // Without Tiers, the Tiers fields keep their defaults in the JSON.
                    if (visite.Tiers != null)
                    {
                        visiteJson.TiersSpecial = visite.Tiers.IsSpecial;
                        visiteJson.VisiteTiersScomPeKey = visite.Tiers.Id;
                        visiteJson.VisiteOrigTiersKey = visite.Tiers.OriginId;
                        visiteJson.TiersCode = visite.Tiers.Code;
                        visiteJson.TiersNom = visite.Tiers.Nom;
                        visiteJson.TiersAdresse = visite.Tiers.Adresse;
                        visiteJson.TiersTel = visite.Tiers.Tel;
                        visiteJson.TiersFax = visite.Tiers.Fax;
                        visiteJson.TiersTypeKey = visite.Tiers.Type;
                        visiteJson.TiersLatitude = visite.Tiers.Latitude;
                        visiteJson.TiersLongitude = visite.Tiers.Longitude;
                    }

                    jsonVisites.Add(visiteJson);
                    count += 1;
                });
                // Reached when entitiesIds was supplied as an empty list.
                if (!jsonVisites.Any())
                {
                    dataResults.Success = false;
                    dataResults.AddMessage(Constants.NoDataToSynch);
                    return dataResults;
                }
                var serializerSettings = new JsonSerializerSettings();
                // The converter formats DateTime values only; VisiteDate is already a string
                // formatted above.
                serializerSettings.Converters.Add(new IsoDateTimeConverter()
                {
                    DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                });
                var snchData = new SnchData()
                {
                    Json = JsonConvert.SerializeObject(jsonVisites, serializerSettings),
                    Count = count
                };
                // These ids, not only those that made it into the JSON, are what Synch later
                // passes to UpdateSentFlag.
                snchData.LstIds.AddRange(entitiesIds);
                dataResults.Data = snchData;
                dataResults.Success = true;
                return dataResults;
            }
            catch (Exception ex)
            {
                dataResults.Success = false;
                dataResults.AddMessage(ex.Message);
                return dataResults;
            }

        }
    }
}
