/*
 * Gathers inventories not yet marked as sent, flattens each one's detail lines with product data
 * into JSON rows, and uploads that JSON plus a database file to FTP or Dropbox, depending on
 * settings. Synch drives the flow: GetInvToSynch builds the payload and id list, the base class's
 * GetData turns the JSON into the file content, and the upload follows. After both uploads
 * succeed, the listed inventories are flagged as sent. Each failure along the way becomes a
 * message in the returned OperationResults rather than a thrown exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces.Synch;
using Qualatra.Core.JsonEntities;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Extensions;
using Newtonsoft.Json;
using Rebex.Net;
using System.Linq.Expressions;
using Newtonsoft.Json.Converters;
using System.Text;

namespace Qualatra.Infrastructure.Services.synch
{
    /// <summary>
    /// Sends inventories through the synch machinery inherited from BaseSynchStrategy, which also
    /// supplies Settings, DropBoxService and the file helpers used below.
    /// </summary>
    public class InvsSynchStrategy : BaseSynchStrategy<Inventaire>, IInvsSynchStrategy
    {
        /// <summary>
        /// The same service is also handed to the base constructor; this typed reference is kept
        /// for the inventory and detail-line queries.
        /// </summary>
        private readonly IInventaireDataService _inventaireDataService;

        public InvsSynchStrategy(IInventaireDataService inventaireDataService, IAppSettings settings, ILicenseManager licenseManager, IDropBoxService dropBoxService)
            : base(inventaireDataService, licenseManager, settings, dropBoxService)
        {
            _inventaireDataService = inventaireDataService;
        }

        /// <summary>
        /// With entitiesIds null, every inventory matched by GetFilterPredicate is sent; otherwise
        /// the given ids are used as they are, as long as at least one matching inventory exists.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            var operationResults = new OperationResults();
            //First we get data
            var res = GetInvToSynch(entitiesIds);

            // Covers the case where no unsent inventory exists; GetInvToSynch reports that as a
            // failure.
            if (!res.Success)
            {
                operationResults.AddMessage(res.GetAllMessagesFormatted());
                operationResults.Success = false;
                return operationResults;
            }

            // Data is typed as object, so it is pattern-matched back to SnchData before use.
            if (!(res.Data is SnchData synchData))
            {
                operationResults.AddMessage(Constants.DataInvalid);
                return operationResults;
            }

            if (string.IsNullOrEmpty(synchData.Json))
            {
                operationResults.AddMessage(Constants.SynchNoInventaires);
                return operationResults;
            }

            var dataJsonFile = await GetData(synchData.Json);

            if (!dataJsonFile.Success)
            {
                operationResults.AddMessage(dataJsonFile.GetAllMessagesFormatted());
                operationResults.Success = false;
                return operationResults;
            }

            // The JSON text is encoded as UTF-8 into one in-memory stream, which either storage
            // branch uploads.
            var bytes = Encoding.UTF8.GetBytes((string)dataJsonFile.Data);

            var memoryStream = new MemoryStream(bytes);

            try
            {
                // Built once before the switch, so both backends use the same remote name.
                var fileName = GetFilename(Constants.InvFilename, Constants.extInv);

                //after that we upload data to the configured storage
                switch (Settings.DataStorage?.ToLower())
                {
                    // The storage setting is lowercased before matching, and a null setting falls
                    // through to the default branch.
                    case Constants.DataStorageFtp:

                        //Upload file to Ftp server
                        var ftp = new Ftp();
                        try
                        {
                            ftp.Timeout = Settings.Timeout;

                            ftp.Encoding = Encoding.UTF8;

                            await ftp.ConnectAsync(Settings.Server, Settings.DefaultPort);

                            await ftp.LoginAsync(Settings.UserName, Settings.Password);

                            // Creates the remote export directory if it is missing; if that fails,
                            // CreatePath's result is returned as is, and the finally block still
                            // disposes the connection.
                            if (!ftp.DirectoryExists(Settings.RemoteDirectoryExportPath))
                            {
                                operationResults = FtpHelper.CreatePath(ftp, Settings.RemoteDirectoryExportPath);

                                if (!operationResults.Success)
                                    return operationResults;
                            }

                            // The inventory file goes first, then the database file; an exception
                            // on either one leaves the inventories unflagged.
                            await ftp.PutFileAsync(memoryStream, fileName);

                            await ftp.PutFileAsync(GetDbFileStream(), JsonBddFilename);
                        }
                        catch (NetworkSessionException)
                        {
                            // A network session failure gets a connection hint; any other
                            // exception falls to the next handler and is reported with its
                            // message.
                            operationResults.AddMessage(Constants.CheckConnection);
                            operationResults.Success = false;
                            return operationResults;
                        }
                        catch (Exception e)
                        {
                            operationResults.AddMessage("Erreur : " + e.Message);
                            operationResults.Success = false;
                            return operationResults;
                        }
                        finally
                        {
                            // Runs on every exit path from the FTP block, including the early
                            // returns above.
                            ftp?.Dispose();
                        }
                        break;
                    case Constants.DataStorageDbx:
                        //Upload to Dropbox

                        var opr = await DropBoxService.UploadBinaryFileAsync(memoryStream, fileName);

                        // Stops before the database upload, so a failed first upload leaves
                        // nothing flagged as sent.
                        if (!opr.Success)
                        {
                            operationResults.AddMessage(opr.GetAllMessagesFormatted());
                            operationResults.Success = false;
                            return operationResults;
                        }

                        opr = await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);

                        if (!opr.Success)
                        {
                            operationResults.AddMessage(opr.GetAllMessagesFormatted());
                            operationResults.Success = false;
                            return operationResults;
                        }
                        break;
                    // An unknown storage type stops here before anything is uploaded or flagged.
                    default:
                        operationResults.Success = false;
                        operationResults.AddMessage("Invalid data storage type");
                        return operationResults;
                }

                //Set  IsSend to 1
                UpdateSentFlag(synchData.LstIds);

                // Reached only after both uploads succeed, so the IsSent update just before runs
                // only then; Count is the number of inventories, not JSON rows.
                operationResults.AddMessage(string.Format("{0} inventaires ont été envoyées avec succès", synchData.Count));
                operationResults.Success = true;
                return operationResults;

            }
            catch (Exception e)
            {
                // Also catches anything thrown by the Dropbox calls or by the sent-flag update,
                // and returns the raw exception message.
                operationResults.Success = false;
                operationResults.AddMessage(e.Message);
                return operationResults;
            }
        }

        /// <summary>
        /// Starts from an always-true predicate and ANDs in !IsSent, so overrides can narrow or
        /// replace the inventory selection.
        /// </summary>
        protected virtual Expression<Func<Inventaire, bool>> GetFilterPredicate()
        {
            var filter = PredicateBuilder.True<Inventaire>();
            filter = filter.And(x => !x.IsSent);
            return filter;
        }

        private OperationResultsWithData GetInvToSynch(IList<int> entitiesIds)
        {
            var operationResults = new OperationResultsWithData();
            try
            {
                var invsJsons = new List<InventaireJson>();

                var filter = GetFilterPredicate();

                //First time synch or sync selected entities
                var entitesIds = _inventaireDataService.Get(filter, true).Select(x => x.Id).ToList();

                // When no inventory matches, this returns a failure with empty SnchData before any
                // caller-supplied ids are looked at.
                if (!entitesIds.Any())
                {
                    operationResults.Success = false;
                    operationResults.Data = new SnchData() { Json = string.Empty, Count = 0 };
                    operationResults.AddMessage(Constants.SynchNoInventaires);
                    return operationResults;
                }

                // A null argument means all matching inventories; the two similarly spelled lists
                // are the caller's ids and the queried ids.
                if (entitiesIds == null) entitiesIds = entitesIds;

                var nb = 0;

                entitiesIds.ForEach(id =>
                {
                    var filters = new List<Expression<Func<InventaireDetail, bool>>>();

                    // The lambda captures the current id, so each query returns the detail lines
                    // of one inventory only.
                    Expression<Func<InventaireDetail, bool>> wh = c => c.Inventaire.Id == id;

                    filters.Add(wh);

                    // Produit and Inventaire are passed as selectors alongside the filter, because
                    // the mapping below reads fields from l.Produit.
                    var lines = _inventaireDataService.Get(filters,
                        x => x.Produit,
                        x => x.Inventaire
                        );

                    var inventaire = _inventaireDataService.GetById<Inventaire>(id);

                    // Each detail line becomes one flat row that repeats its inventory's header
                    // fields. For example, inventories with 3 and 4 lines give 7 rows and nb = 2.
                    // Lines are ordered by Id, the line Id fills both detail keys, and a null
                    // SousFamKey becomes 0.
                    lines.OrderBy(x => x.Id).ForEach(l => invsJsons.Add(new InventaireJson()
                    {
                        InvScomPeKey = inventaire.Id,
                        InvLabel = inventaire.Label,
                        InvDate = inventaire.Date,
                        VendeurKey = inventaire.VendeurId,
                        DetInvPmp = l.Prix,
                        DetInvQte = l.Qte,
                        ProdOrigKey = l.Produit.OriginId,
                        ProdScomPeKey = l.Produit.Id,
                        DetInvOrigKey = l.Id,
                        DetInvScomPeKey = l.Id,
                        ProdCode = l.Produit.Code,
                        ProdRef = l.Produit.Reference,
                        ProdCB = l.Produit.CodeBarre,
                        ProdDesign = l.Produit.Designation,
                        ProdTvaKey = l.Produit.TaxeId,
                        ProduitPv1 = l.Produit.PrixVente1,
                        ProduitPv2 = l.Produit.PrixVente2,
                        ProduitPv3 = l.Produit.PrixVente3,
                        ProduitPv4 = l.Produit.PrixVente4,
                        ProduitPv5 = l.Produit.PrixVente5,
                        ProdEmplKey = l.Produit.EmplKey,
                        ProdFamKey = l.Produit.FamKey,
                        ProdSousFamKey = l.Produit.SousFamKey.GetValueOrDefault(),
                        ProdStatusKey = l.Produit.StatutKey,
                        ProdMarqueKey = l.Produit.MarqueKey
                    }));

                    nb++;
                });

                // Reached when the ids exist but have no detail lines; Data stays unset in that
                // case.
                if (!invsJsons.Any())
                {
                    operationResults.Success = false;
                    operationResults.AddMessage(Constants.NoDataToSynch);
                    return operationResults;
                }

                var serializeSettings = new JsonSerializerSettings();

                // Dates use the fixed FrmtDateVal format instead of the serializer
                // default, so the receiving side reads one format.
                serializeSettings.Converters.Add(new IsoDateTimeConverter { DateTimeFormat = Constants.FrmtDateVal });

                // Count holds the number of ids processed, and the JSON holds one entry per detail
                // line.
                var data = new SnchData()
                {
                    Json = JsonConvert.SerializeObject(invsJsons, serializeSettings),
                    Count = nb
                };

                // Every processed id is listed, including ids with no lines, so Synch flags all of
                // them as sent.
                data.LstIds.AddRange(entitiesIds);

                operationResults.Data = data;
                operationResults.Success = true;
                return operationResults;
            }
            catch (Exception e)
            {
                // Any query or serialization error becomes a failed result, so Synch never sees
                // the exception.
                operationResults.Success = false;
                operationResults.AddMessage(e.Message);
                return operationResults;
            }
        }


    }
}
