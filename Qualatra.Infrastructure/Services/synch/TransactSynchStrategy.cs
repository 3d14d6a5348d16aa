/*
 * Exports unsent Transact records as a JSON payload and uploads it, together with a second
 * database file, either over FTP or to Dropbox, depending on the configured data storage. Synch
 * drives the flow. CreateData uses the filter from GetFilterPredicate to check for pending
 * records, then serializes the chosen ones. Synch passes that JSON through the base GetData and
 * uploads the resulting text. Only after both uploads succeed are the exported ids handed to
 * UpdateSentFlag. Failures come back as messages on the returned OperationResults.
 */
using Newtonsoft.Json.Converters;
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
    /// Reuses the base strategy's Settings, DropBoxService, GetData, GetFilename, GetDbFileStream
    /// and JsonBddFilename. It keeps its own reference to the data service for querying
    /// transactions.
    /// </summary>
    public class TransactSynchStrategy : BaseSynchStrategy<Transact>, ITransactSynchStrategy
    {
        private readonly IDataService _dataService;

        public TransactSynchStrategy(IDataService dataService, IAppSettings settings,
            ILicenseManager licenseManager, IDropBoxService dropBoxService) : base(dataService, licenseManager, settings, dropBoxService)
        {
            _dataService = dataService;
        }

        /// <summary>
        /// A null entitiesIds means every unsent transaction is exported. A non-null list is
        /// exported as given; the unsent filter only decides whether there is anything pending at
        /// all.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            OperationResults result = new OperationResults();
            OperationResultsWithData resultQueryBuilder = CreateData(entitiesIds);

            // CreateData reports "no pending transactions" as a failure, so that case also ends
            // here with its message copied over.
            if (!resultQueryBuilder.Success)
            {
                result.AddMessage(resultQueryBuilder.GetAllMessagesFormatted());
                result.Success = false;
                return result;
            }

            // Data is typed as object, so the pattern match guards against any payload that is not
            // a SnchData before its fields are read.
            if (!(resultQueryBuilder.Data is SnchData snchdata))
            {
                result.AddMessage(Constants.DataInvalid);
                return result;
            }

            if (string.IsNullOrEmpty(snchdata.Json))
            {
                result.AddMessage(Constants.SynchNoTransactions);
                return result;
            }

            // The transformed payload from GetData, not the raw JSON, is what gets uploaded. Its
            // Data is cast to string below.
            OperationResultsWithData resultAes = await GetData(snchdata.Json).ConfigureAwait(false);

            if (!resultAes.Success)
            {
                result.AddMessage(resultAes.GetAllMessagesFormatted());
                result.Success = false;
                return result;
            }

            // The text is wrapped in an in-memory stream so the same upload calls used for files
            // can send it without writing to disk.
            byte[] byteArray = Encoding.UTF8.GetBytes((string)resultAes.Data);
            MemoryStream fileStream = new MemoryStream(byteArray);

            try
            {
                var filename = GetFilename("Tran", Constants.extTrans);

                // DataStorage is lower-cased before matching against the storage constants. A null
                // setting goes to the default branch and fails.
                switch (Settings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:

                        using (var ftp = new Rebex.Net.Ftp())
                        {
                            try
                            {
                                ftp.Timeout = Settings.Timeout;
                                ftp.Encoding = Encoding.UTF8;
                                // Connection and login must both complete before any directory
                                // check or upload on this session.
                                await ftp.ConnectAsync(Settings.Server, Settings.DefaultPort);
                                await ftp.LoginAsync(Settings.UserName, Settings.Password);

                                //Upload the file
                                if (!ftp.DirectoryExists(Settings.RemoteDirectoryExportPath))
                                {
                                    // A missing export directory is created first. If that fails,
                                    // its own result is returned and nothing is uploaded.
                                    result = FtpHelper.CreatePath(ftp, Settings.RemoteDirectoryExportPath);
                                    if (!result.Success)
                                    {
                                        return result;
                                    }
                                }

                                // The transaction file is sent before the database file. If the
                                // second upload throws, the first has already been stored but the
                                // sent flags stay unchanged.
                                await ftp.PutFileAsync(fileStream, filename);
                                await ftp.PutFileAsync(GetDbFileStream(), JsonBddFilename);
                            }
                            catch (Rebex.Net.NetworkSessionException)
                            {
                                // Session-level network errors get a connection hint. Any other
                                // exception falls to the next handler and is reported with its
                                // message.
                                result.AddMessage(Constants.CheckConnection);
                                result.Success = false;
                                return result;
                            }
                            catch (Exception ex)
                            {
                                result.AddMessage(Constants.OperationFailedWithReason + ex.Message);
                                result.Success = false;
                                return result;
                            }
                        }

                        break;

                    case Constants.DataStorageDbx:

                        // Dropbox follows the same order as FTP: transactions first, then the
                        // database file. Each result is checked before continuing.
                        var resultDB = await DropBoxService.UploadBinaryFileAsync(fileStream, filename);

                        if (!resultDB.Success)
                        {
                            result.AddMessage(resultDB.GetAllMessagesFormatted());
                            result.Success = false;
                            return result;
                        }

                        var resultDB2 = await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);

                        if (!resultDB2.Success)
                        {
                            result.AddMessage(resultDB2.GetAllMessagesFormatted());
                            result.Success = false;
                            return result;
                        }

                        break;

                    default:
                        result.Success = false;
                        result.AddMessage(AppText.NoDataStorageInViewDetail);
                        return result;
                }

                // Marking records as sent happens only after every upload step has succeeded. A
                // failed synch therefore leaves the records unsent so a later call picks them up
                // again.
                UpdateSentFlag(snchdata.LstIds);

                // Count is the number of records serialized by CreateData, inserted into the
                // success message.
                result.AddMessage(string.Format(Constants.TransactionsSynchSucc, snchdata.Count));
                result.Success = true;
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Builds the expression pe =&gt; !pe.IsSent at runtime, starting from an always-true
        /// predicate. Being virtual, a derived strategy can replace the selection rule.
        /// </summary>
        protected virtual Expression<Func<Transact, bool>> GetFilterPredicate()
        {
            var predicate = PredicateBuilder.True<Transact>();

            ParameterExpression pe = Expression.Parameter(typeof(Transact), nameof(pe));

            // The IsSent property is found by reflection and negated, so only records whose flag
            // is false pass the filter.
            predicate = PredicateBuilder.And(predicate, Expression.Lambda<Func<Transact, bool>>(
              Expression.Not(
               Expression.Property(pe, typeof(Transact).GetProperty(nameof(Transact.IsSent)))
               ), pe));

            return predicate;
        }

        private OperationResultsWithData CreateData(IList<int> entitiesIds)
        {
            OperationResultsWithData result = new OperationResultsWithData();

            try
            {
                List<TransactJson> listToSynch = new List<TransactJson>();
                var where = GetFilterPredicate();
                // Only the ids of matching transactions are taken here. Full entities are loaded
                // one by one later, with their Tiers included.
                var transactsIds = _dataService.Get<Transact>(where, true).Select(x => x.Id).ToList();

                // An empty result still sets a SnchData with empty Json and zero Count. Success is
                // false, so Synch stops at its first check.
                if (transactsIds == null || !transactsIds.Any())
                {
                    result.Success = false;
                    result.Data = new SnchData()
                    {
                        Json = string.Empty,
                        Count = 0
                    };
                    result.AddMessage(Constants.SynchNoTransactions);
                    return result;
                }

                if (entitiesIds == null)
                {
                    entitiesIds = transactsIds;
                }

                int count = 0;
                entitiesIds.ForEach(id =>
                {
                    var transact = _dataService.GetById<Transact>(id, x => x.Tiers);
                    // Type 1 keeps the stored amount; any other type negates it. For example,
                    // Montant 50 with Type 2 is exported as -50.
                    var transactExported = new TransactJson()
                    {
                        TransactKey = transact.Id,
                        TransactDate = transact.Date,
                        TransactDescription = transact.Description,
                        TransactMontant = transact.Type == 1 ? transact.Montant : -1 * transact.Montant,
                        TransRef = string.Empty,
                        VendeurKey = transact.VendeurId
                    };

                    // The loop body runs at most once because of the break, acting as a null check
                    // on Tiers. A transaction without Tiers is exported with no Tiers fields and
                    // no transaction coordinates.
                    var tr = transact.Tiers;
                    while (tr != null)
                    {
                        transactExported.TiersKey = transact.Tiers.OriginId;
                        transactExported.TiersScomPeKey = transact.Tiers.Id;
                        transactExported.TiersCode = transact.Tiers.Code;
                        transactExported.TiersNom = transact.Tiers.Nom;
                        transactExported.TiersAdresse = transact.Tiers.Adresse;
                        transactExported.TiersTel = transact.Tiers.Tel;
                        transactExported.TiersFax = transact.Tiers.Fax;
                        transactExported.TiersTypeKey = transact.Tiers.Type;
                        transactExported.TiersLongitude = transact.Tiers.Longitude;
                        transactExported.TiersLatitude = transact.Tiers.Latitude;
                        transactExported.TiersSpecial = transact.Tiers.IsSpecial;
                        transactExported.TransactLongitude = transact.Longitude;
                        transactExported.TransactLatitude = transact.Latitude;

                        break;
                    }

                    listToSynch.Add(transactExported);

                    count++;
                });

                // Reached only when the id list given to ForEach is empty, such as a caller
                // passing an empty list while unsent records exist.
                if (!listToSynch.Any())
                {
                    result.Success = false;
                    result.AddMessage(Constants.NoDataToSynch);
                    return result;
                }

                var serializeOptions = new Newtonsoft.Json.JsonSerializerSettings();
                // Dates are written as year-month-day hour:minute, so seconds and fractions are
                // dropped from TransactDate in the payload.
                serializeOptions.Converters.Add(new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm" });

                SnchData snchData = new SnchData()
                {
                    Json = Newtonsoft.Json.JsonConvert.SerializeObject(listToSynch, serializeOptions),
                    Count = count
                };

                // The ids recorded for UpdateSentFlag are exactly the ones exported, whether they
                // came from the caller or from the unsent query.
                snchData.LstIds.AddRange(entitiesIds);

                result.Data = snchData;

                result.Success = true;
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }
    }
}
