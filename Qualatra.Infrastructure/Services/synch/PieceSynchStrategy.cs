/*
 * Exports pieces as JSON to the storage named in the settings, either FTP or Dropbox. Synch asks
 * GetDataToSynch for the data, which keeps only the piece ids that pass GetFilterPredicate and
 * flattens every detail line of each requested piece into a PieceJson row. Synch then runs the
 * serialized JSON through the base class's GetData and uploads the resulting text and the stream
 * from GetDbFileStream. UpdateSentFlag runs only after both uploads succeed. Most failures come
 * back as messages on the returned OperationResults with Success set to false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rebex.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// Specialises the generic base strategy for Piece and adds the export pipeline that builds one
    /// JSON row per piece detail.
    /// </summary>
    public class PieceSynchStrategy : BaseSynchStrategy<Piece>, IPieceSynchStrategy
    {
        /// <summary>
        /// Typed handle to the same data service that is given to the base constructor, kept for
        /// the Piece- and Colisage-specific Get and GetById queries below.
        /// </summary>
        readonly IPieceDataService _pieceDataService;

        public PieceSynchStrategy(IPieceDataService pieceDataService, IAppSettings settings, ILicenseManager licenseManager, IDropBoxService dropBoxService)
            : base(pieceDataService, licenseManager, settings, dropBoxService)
        {
            _pieceDataService = pieceDataService;
        }


        /// <summary>
        /// When entitiesIds is null, every piece that matches the filter is exported. When ids are
        /// passed, each of them is exported without being checked against the filter.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            var synchResults = new OperationResults();

            var result1 = GetDataToSynch(entitiesIds);
            if (!result1.Success)
            {
                synchResults.AddMessage(result1.GetAllMessagesFormatted());
                synchResults.Success = false;
                return synchResults;
            }

            // If Data is not a SnchData, the method returns with a DataInvalid message and leaves
            // Success as it was when the result was created.
            var snch = result1.Data as SnchData;
            if (snch == null)
            {
                synchResults.AddMessage(Constants.DataInvalid);
                return synchResults;
            }
            if (string.IsNullOrEmpty(snch.Json))
            {
                synchResults.AddMessage(Constants.SynchNoPieces);
                return synchResults;
            }

            // GetData's Data is cast to string. Its UTF-8 bytes become the in-memory stream that
            // whichever storage branch runs uploads as the pieces file.
            var result = await GetData(snch.Json);

            if (!result.Success)
            {
                synchResults.AddMessage(result.GetAllMessagesFormatted());
                synchResults.Success = false;
                return synchResults;
            }

            var bytes = Encoding.UTF8.GetBytes((string)result.Data);
            var ms = new MemoryStream(bytes);

            try
            {
                // The pieces file name comes from the base GetFilename, using the database base
                // name and the piece extension.
                var filename = GetFilename(Constants.bddName, Constants.extPce);
                // The setting is lower-cased before matching, so the storage constants must be
                // lowercase to match. A null DataStorage gives null and falls through to the
                // default branch.
                switch (Settings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:
                        {
                            try
                            {
                                using (var ftp = new Ftp())
                                {
                                    ftp.Timeout = Settings.Timeout;
                                    ftp.Encoding = Encoding.UTF8;

                                    await ftp.ConnectAsync(Settings.Server, Settings.DefaultPort);

                                    await ftp.LoginAsync(Settings.UserName, Settings.Password);
                                    // A missing export directory is created first. Its result
                                    // replaces synchResults, so a failure to create it returns
                                    // that helper's messages directly.
                                    if (!ftp.DirectoryExists(Settings.RemoteDirectoryExportPath))
                                    {
                                        synchResults = FtpHelper.CreatePath(ftp, Settings.RemoteDirectoryExportPath);
                                        if (!synchResults.Success)
                                        {
                                            return synchResults;
                                        }
                                    }

                                    // The pieces stream is uploaded first, then the database JSON
                                    // stream under JsonBddFilename. If the second upload throws,
                                    // the first file has already been sent and the pieces are not
                                    // flagged.
                                    await ftp.PutFileAsync(ms, filename);

                                    await ftp.PutFileAsync(GetDbFileStream(), JsonBddFilename);

                                }

                            }
                            catch (NetworkSessionException)
                            {
                                // Network session failures get a generic connection-check message
                                // instead of the exception text.
                                synchResults.AddMessage(Constants.CheckConnection);
                                synchResults.Success = false;
                                return synchResults;
                            }
                            catch (Exception ex)
                            {
                                // Any other FTP error is reported with its exception message.
                                synchResults.AddMessage($"FTP {Constants.InvalidFormat} : {ex.Message}");
                                synchResults.Success = false;
                                return synchResults;
                            }


                            break;

                        }
                    case Constants.DataStorageDbx:
                        {

                            // Dropbox follows the same order as FTP: pieces file, then database
                            // file. The second upload is attempted only if the first one
                            // succeeded.
                            var b = await DropBoxService.UploadBinaryFileAsync(ms, filename);
                            if (!b.Success)
                            {
                                synchResults.AddMessage(b.GetAllMessagesFormatted());
                                synchResults.Success = false;
                                return synchResults;
                            }

                            var c = await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);
                            if (!c.Success)
                            {
                                synchResults.AddMessage(c.GetAllMessagesFormatted());
                                synchResults.Success = false;
                                return synchResults;
                            }



                            break;

                        }
                    // Any storage value other than the two known ones stops the export before
                    // anything is uploaded or flagged.
                    default:
                        synchResults.Success = false;
                        synchResults.AddMessage("Aucun type de stockage DM");
                        return synchResults;
                }
                // Flagging happens only after a successful upload. Because the filter excludes
                // sent pieces, a failed run leaves its pieces eligible for the next export.
                UpdateSentFlag(snch.LstIds);
                synchResults.AddMessage($"{snch.Count} pièces exportées au format BDD");
                synchResults.Success = true;
                return synchResults;
            }
            catch (Exception ex)
            {
                synchResults.Success = false;
                synchResults.AddMessage(ex.Message);
                return synchResults;
            }
        }




        /// <summary>
        /// Builds the JSON payload and the list of ids to flag. It returns Success false when the
        /// filter matches nothing or when no rows are produced, and it turns exceptions into
        /// messages.
        /// </summary>
        private OperationResultsWithData GetDataToSynch(IList<int> entitiesIds)
        {
            var synchResults = new OperationResultsWithData();
            try
            {
                var lstPieceJson = new List<PieceJson>();

                var f = GetFilterPredicate();

                // The filter is always evaluated, even when the caller supplies ids. An empty
                // match ends the export before the caller's ids are looked at.
                var lst1 = _pieceDataService.Get(f, true).Select(p => p.Id).ToList();

                if (!lst1.Any())
                {
                    synchResults.Success = false;
                    synchResults.AddMessage(Constants.SynchNoPieces);
                    synchResults.Data = new SnchData
                    {
                        Json = string.Empty,
                        Count = 0
                    };
                    return synchResults;
                }

                if (entitiesIds == null)
                {
                    // With no explicit ids, the filtered ids become the export list.
                    entitiesIds = lst1;
                }
                int count = 0;
                entitiesIds.ForEach(id =>
                {
                    // Each piece is loaded with its Tiers. An id with no piece adds no rows, but
                    // the count still increases for it.
                    var piece = _pieceDataService.GetById<Piece>(id, e => e.Tiers);

                    if (piece != null)
                    {
                        // Every detail becomes its own row, and the piece header fields are
                        // repeated on each one. For example, three pieces with 2, 1 and 4 details
                        // give 7 rows but a count of 3.
                        piece.Details.ForEach(d =>
                        {
                            // The colisage is loaded again by id to get its Label and Facteur.
                            // Without one, the row gets key 0, an empty label and a size of 0.
                            Colisage colis = null;
                            if (d.Colisage != null)
                                colis = _pieceDataService.GetById<Colisage>(d.Colisage.Id);

                            var newRow = new PieceJson
                            {
                                PieceScomPeKey = piece.Id,
                                PieceTypeKey = piece.Type.Id,
                                PieceRef = "",
                                PieceDate = piece.Date,
                                PieceModeKey = piece.ModePaiement?.Id ?? 0,
                                PieceLbl = piece.Label,
                                PieceTotalRglt = piece.Versement,
                                PieceLatitude = piece.Latitude,
                                PieceLongitude = piece.Longitude,
                                PieceDateTime = piece.PieceDateTime,
                                PieceLivrBcOrigKey = piece.CmdId,
                                ProdKey = d.ProduitOrigId,
                                ProdScomPeKey = d.ProduitId,
                                VendeurKey = piece.VendeurId,
                                ProdCode = d.ProduitCode,
                                ProdRef = d.ProduitRef,
                                ProdCodeBarre = d.ProduitCb,
                                ProdDesignation = d.ProduitDesign,
                                ProdTvaKey = d.ProduitTaxeId,
                                ProdEmplKey = d.ProduitEmplKey,
                                ProdFamKey = d.ProduitFamKey,
                                PieceDetQte = d.Qte,
                                PieceDetPuInit = d.PuHtInit,
                                PieceDetRist = d.Rist,
                                PieceDetRistPourcent = d.RistPourcent,
                                PieceDetPu = d.PuHt,
                                PieceDetColisKey = colis?.Id ?? 0,
                                PieceDetColisage = colis?.Label ?? string.Empty,
                                PieceDetColisTailleColis = colis?.Facteur ?? 0,
                                PieceDetColisQteColis = d.QteColis,
                                PieceDetTvaKey = d.Taxe?.Id ?? d.ProduitTaxeId,
                                ProdTarif1Ht = d.ProduitPrixVente1,
                                ProdTarif2Ht = d.ProduitPrixVente2,
                                ProdTarif3Ht = d.ProduitPrixVente3,
                                ProdTarif4Ht = d.ProduitPrixVente4,
                                ProdTarif5Ht = d.ProduitPrixVente5,
                                ProdStatusKey = d.ProdStatusKey,
                                ProdSousFamKey = d.ProdSousFamKey,
                                ProdMarqueKey = d.ProdMarqueKey,
                                PieceRistPourcent = piece.RistPourcent
                            };

                            // Tiers fields are set only when the piece has a Tiers. Otherwise they
                            // keep their default values.
                            if (piece.Tiers != null)
                            {
                                newRow.TiersKey = piece.Tiers.OriginId;
                                newRow.TiersScompPeKey = piece.Tiers.Id;
                                newRow.TiersCode = piece.Tiers.Code;
                                newRow.TiersRaisonSociale = piece.Tiers.Nom;
                                newRow.TiersAdresse = piece.Tiers.Adresse;
                                newRow.TiersTel = piece.Tiers.Tel;
                                newRow.TiersFax = piece.Tiers.Fax;
                                newRow.TiersTypeKey = piece.Tiers.Type;
                                newRow.TiersLongitude = piece.Tiers.Longitude;
                                newRow.TiersLatitude = piece.Tiers.Latitude;
                                newRow.TiersSpecial = piece.Tiers?.IsSpecial ?? false;
                            }
                            lstPieceJson.Add(newRow);
                        });
                    }
                    // Counts the ids processed, not the rows. This count appears in the final
                    // "pièces exportées" message.
                    count += 1;
                });

                // Reached when every id had no piece or every piece had no details.
                if (!lstPieceJson.Any())
                {
                    synchResults.Success = false;
                    synchResults.AddMessage(Constants.NoDataToSynch);
                    return synchResults;
                }

                var settings = new JsonSerializerSettings();
                // All DateTime values in the JSON are written as day-month-year with 24-hour time
                // instead of the default ISO form.
                settings.Converters.Add(new IsoDateTimeConverter { DateTimeFormat = "dd-MM-yyyy HH:mm:ss" });

                var snchData = new SnchData
                {
                    Json = JsonConvert.SerializeObject(lstPieceJson, settings),
                    Count = count

                };

                // LstIds takes every requested id, including ids whose piece was not found. Synch
                // later passes all of them to UpdateSentFlag.
                snchData.LstIds.AddRange(entitiesIds);

                synchResults.Data = snchData;

                synchResults.Success = true;
                return synchResults;
            }
            catch (Exception ex)
            {
                synchResults.Success = false;
                synchResults.AddMessage(ex.Message);
                return synchResults;
            }
        }
        /// <summary>
        /// Selects pieces that are not synchronized, not already sent and not flagged IsChrgDechrg.
        /// It is virtual, so a derived strategy can change which pieces are exported.
        /// </summary>
        protected virtual System.Linq.Expressions.Expression<Func<Piece, bool>> GetFilterPredicate()
        {
            return PredicateBuilder.True<Piece>()
           .And(p => !p.IsSynchronized)
           .And(p => !p.IsSent)
           .And(p => !p.IsChrgDechrg);
        }

    }
}
