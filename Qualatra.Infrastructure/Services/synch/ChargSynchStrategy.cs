/*
 * Collects unsent charge and discharge pieces, turns their detail lines into a JSON payload and
 * uploads it with the database file to FTP or Dropbox, depending on the storage setting. Synch
 * drives the flow: GetSynchData picks the pieces through GetFilterPredicate and builds the JSON,
 * then the base GetData turns it into the text to upload. Synch writes both files and marks the
 * pieces as sent. Every failure comes back as a message in OperationResults rather than as an
 * exception.
 */
using Newtonsoft.Json;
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
    public class ChargSynchStrategy : BaseSynchStrategy<Piece>, IChargSynchStrategy
    {
        private readonly IPieceDataService _pieceDataService;

        /// <summary>
        /// The same piece data service goes to the base class and is also kept here, so that this
        /// class can query and load pieces itself.
        /// </summary>
        public ChargSynchStrategy(IPieceDataService pieceDataService,IAppSettings settings, ILicenseManager licenseManager,IDropBoxService dropBoxService)
        : base(pieceDataService,licenseManager, settings, dropBoxService) {
            _pieceDataService = pieceDataService;
        }

        /// <summary>
        /// With null ids, every piece that matches the filter is sent. The sent flag is set only
        /// after both uploads succeed, so a failed run leaves the pieces pending for a later call.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            var synchResults = new OperationResults();

            var results = GetSynchData(entitiesIds);
            if (!results.Success)
            {
                synchResults.AddMessage(results.GetAllMessagesFormatted());
                synchResults.Success = false;
                return synchResults;
            }

            var data = results.Data as SnchData;
            if (data == null)
            {
                synchResults.AddMessage(Constants.DataInvalid);
                return synchResults;
            }

            if (string.IsNullOrEmpty(data.Json))
            {
                synchResults.AddMessage(Constants.SynchNoChargsDechargs);
                return synchResults;
            }

            // The base class converts the raw JSON into the text to upload. Its Data is read as a
            // string below.
            var newDechargement = await GetData(data.Json);
            if (!newDechargement.Success)
            {
                synchResults.AddMessage(newDechargement.GetAllMessagesFormatted());
                synchResults.Success = false;
                return synchResults;
            }
            // The converted text is encoded as UTF-8 and wrapped in a stream. The charge file is
            // uploaded from this stream.
            var byteArray = Encoding.UTF8.GetBytes((string)newDechargement.Data);
            var stream = new MemoryStream(byteArray);

            try
            {
                // Both storage branches use this one name for the charge file. The database file
                // always goes under JsonBddFilename.
                var filename = GetFilename("Charg", Constants.extChrg);
                // The setting is lowercased before it is compared, so its case does not matter. An
                // unset or unknown value falls through to the default branch and returns before
                // any flag is updated.
                switch (Settings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:
                        using (Ftp ftp = new Ftp())
                        {
                            try
                            {
                                ftp.Timeout = Settings.Timeout;
                                ftp.Encoding = Encoding.UTF8;
                                // The steps run in order: connect, log in, create the export
                                // directory if it is missing, then upload the two files.
                                var result =await ftp.ConnectAsync(Settings.Server, Settings.DefaultPort);
                                result =await ftp.LoginAsync(Settings.UserName, Settings.Password);
                                if (!ftp.DirectoryExists(Settings.RemoteDirectoryExportPath))
                                {
                                    synchResults = FtpHelper.CreatePath(ftp, Settings.RemoteDirectoryExportPath);
                                    if (!synchResults.Success)
                                    {
                                        return synchResults;
                                    }
                                }

                                var ftpResult =await ftp.PutFileAsync(stream, filename);
                                ftpResult =await ftp.PutFileAsync(GetDbFileStream(), JsonBddFilename, null);
                                
                            }
                            catch (NetworkSessionException )
                            {
                                synchResults.AddMessage(Constants.CheckConnection);
                                synchResults.Success = false;
                                return synchResults;
                            }
                            catch (Exception ex)
                            {
                                synchResults.AddMessage("dropbox_message_ftp_error_" + ex.Message);
                                synchResults.Success = false;
                                return synchResults;
                            }
                        }

                        break;
                    case Constants.DataStorageDbx:
                        //envoi fichier charg Dechg
                        var uploadResult =await DropBoxService.UploadBinaryFileAsync(stream, filename);
                        if (!uploadResult.Success)
                        {
                            synchResults.AddMessage(uploadResult.GetAllMessagesFormatted());
                            synchResults.Success = false;
                            return synchResults;
                        }
                        //envoi fichier json
                        uploadResult =await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(), JsonBddFilename);
                        if (!uploadResult.Success)
                        {
                            synchResults.AddMessage(uploadResult.GetAllMessagesFormatted());
                            synchResults.Success = false;
                            return synchResults;
                        }

                        break;
                    default:
                        synchResults.Success = false;
                        synchResults.AddMessage(AppText.NoDataStorageInViewDetail);
                        return synchResults;
                }
                // Only the ids collected in GetSynchData are flagged. The success message reports
                // data.Count, which counts pieces rather than detail rows.
                UpdateSentFlag(data.LstIds);
                synchResults.AddMessage(string.Format("synch_charg_message_sucess_{0}", data.Count));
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
        /// A piece is pending when it is flagged as charge/discharge and is neither sent nor
        /// synchronized. Subclasses can override this to narrow or widen the selection.
        /// </summary>
        protected virtual Expression<Func<Piece, bool>> GetFilterPredicate()
        {
            Expression<Func<Piece, bool>> predicate = PredicateBuilder.True<Piece>();
            predicate = predicate.And(m => m.IsChrgDechrg);
            predicate = predicate.And(m => !m.IsSent);
            predicate = predicate.And(m => !m.IsSynchronized);
            return predicate;
        }

        private OperationResultsWithData GetSynchData(IList<int> entitiesIds)
        {
            var synchResults = new OperationResultsWithData();
            try
            {
                var lstResult = new List<ChargDechgJson>();
                Expression<Func<Piece, bool>> predicate = GetFilterPredicate();

                //Filter the data by status
                var ids = _pieceDataService.Get(predicate, true).Select(p => p.Id).ToList();
                // With nothing pending, the result is a failure that carries an empty SnchData,
                // and Synch passes the message back as is.
                if (!ids.Any())
                {
                    synchResults.Success = false;
                    synchResults.Data = new SnchData() { Json = string.Empty, Count = 0};
                    synchResults.AddMessage(Constants.SynchNoChargsDechargs);
                    return synchResults;
                }

                // A list supplied by the caller is used as given. The filter above only checks
                // that at least one piece is pending.
                if (entitiesIds == null)
                {
                    entitiesIds = ids;
                }
                var i = 0;
                // Each detail of each piece becomes one row, and i counts pieces. For example, two
                // pieces with three and one details give four rows and a Count of 2. An id that
                // loads no piece adds no rows but still increments i.
                entitiesIds.ForEach(entityId =>
                {
                    var piece = _pieceDataService.GetById<Piece>(entityId);
                    piece?.Details.ForEach(detail =>
                    {
                        var chargement = new ChargDechgJson()
                        {
                            IsChargement = piece.Type?.Id == (int)Constants.EnumPieceType.BonEntree,
                            PieceScomPeKey = piece.Id,
                            PieceRef = "",
                            PieceDate = piece.Date,
                            PieceLbl = piece.Label,
                            PieceLatitude = piece.Latitude,
                            PieceLongitude = piece.Longitude,
                            PieceDateTime = piece.PieceDateTime,
                            ProdKey = detail.ProduitOrigId,
                            VendeurKey = piece.VendeurId,
                            PieceDetQte = detail.Qte
                        };
                        lstResult.Add(chargement);
                    });
                    i++;
                });

                // Rows can be empty even when ids exist, for example when the chosen pieces have
                // no details.
                if (!lstResult.Any())
                {
                    synchResults.Success = false;
                    synchResults.AddMessage(Constants.NoDataToSynch);
                    return synchResults;
                }
                var settings = new JsonSerializerSettings();
                // This converter writes every DateTime property as a date only, so PieceDateTime
                // also loses its time of day in the JSON.
                settings.Converters.Add(new Newtonsoft.Json.Converters.IsoDateTimeConverter() { DateTimeFormat = "yyyy-MM-dd" });
                var result = new SnchData
                {
                    Json = JsonConvert.SerializeObject(lstResult, settings),
                    Count = i
                };

                // The ids stored here are the ones Synch later passes to UpdateSentFlag.
                result.LstIds.AddRange(entitiesIds);

                synchResults.Data = result;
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
    }
}
