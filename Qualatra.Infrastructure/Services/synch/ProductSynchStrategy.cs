/*
 * Sends locally changed products to remote storage. Synch asks PrepareSynchData for a JSON array
 * of export records. Those records come from the products that GetFilterPredicate selects, or from
 * ids the caller supplies. Synch passes that JSON through the base class's GetData and uploads the
 * result, together with the database file stream, to FTP or Dropbox according to
 * Settings.DataStorage. Only after both uploads succeed are the exported ids handed to
 * UpdateSentFlag, so a failed run leaves the products eligible for the next one.
 */
using Newtonsoft.Json;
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
    public class ProductSynchStrategy : BaseSynchStrategy<Produit>, IProductSynchStrategy
    {

        #region variables

        readonly IDataService _dataService;
        private readonly IAppSettings _settings;

        #endregion

        #region ctor

        public ProductSynchStrategy(IDataService dataService, IAppSettings settings, ILicenseManager licenseManager, IDropBoxService dropBoxService) : base(dataService, licenseManager, settings, dropBoxService)
        {
            _dataService = dataService;
            _settings = settings;
        }

        #endregion

        #region methods

        /// <summary>
        /// Each check returns at once with its own message, so nothing is uploaded or flagged after
        /// a failure. Success is set to true at the end, after both uploads and the flag update.
        /// Passing null exports every product the filter selects.
        /// </summary>
        public async Task<OperationResults> Synch(IList<int> entitiesIds = null)
        {
            var res = new OperationResults();
            var snchProdRes = PrepareSynchData(entitiesIds);
            if (!snchProdRes.Success)
            {
                res.AddMessage(snchProdRes.GetAllMessagesFormatted());
                res.Success = false;
                return res;
            }

            // Data is untyped on OperationResultsWithData, so it is cast back to the SnchData
            // built by PrepareSynchData.
            var sndData = snchProdRes.Data as SnchData;
            if (sndData == null)
            {
                res.AddMessage(Constants.DataInvalid);
                return res;
            }

            // An empty Json string means no product was serialized, so nothing is uploaded and no
            // flags change.
            if (string.IsNullOrEmpty(sndData.Json))
            {
                res.AddMessage(Constants.SynchNoProduits);
                return res;
            }

            // The serialized products pass through the base class's GetData, and its string result
            // is what gets uploaded, not the raw JSON.
            var fileDataRes = await GetData(sndData.Json);
            if (!fileDataRes.Success)
            {
                res.AddMessage(fileDataRes.GetAllMessagesFormatted());
                res.Success = false;
                return res;
            }

            // The payload is uploaded from memory as UTF-8 bytes, and the same stream serves
            // whichever storage branch runs.
            var byteArray = Encoding.UTF8.GetBytes((string)fileDataRes.Data);
            var stream = new MemoryStream(byteArray);

            try
            {
                var prodFilename = GetFilename("Produits", Constants.extProd);

            // DataStorage is compared lower-cased, as SaveAllSettings stores it. Any other value
            // fails without flagging anything.
            switch (Settings.DataStorage?.ToLower())
            {
                case Constants.DataStorageFtp:
                {
                    // The using declaration disposes the FTP client when this case block ends,
                    // whichever way it exits.
                    using var ftp = new Rebex.Net.Ftp();
                    try
                    {
                        ftp.Timeout = Settings.Timeout;
                        ftp.Encoding = Encoding.UTF8;
                        await ftp.ConnectAsync(Settings.Server, Settings.DefaultPort);
                        await ftp.LoginAsync(Settings.UserName, Settings.Password);


                        // The export directory is created on demand. If creation fails, its result
                        // is returned as is and nothing is uploaded.
                        if (!ftp.DirectoryExists(Settings.RemoteDirectoryExportPath))
                        {
                            res = FtpHelper.CreatePath(ftp, Settings.RemoteDirectoryExportPath);
                            if (!res.Success)
                            {
                                return res;
                            }
                        }

                        // The products file goes first, then the database file under
                        // JsonBddFilename. An exception from either lands in the catches below, so
                        // a partial upload never reaches UpdateSentFlag.
                        await ftp.PutFileAsync(stream, prodFilename);
                        await ftp.PutFileAsync(GetDbFileStream(), JsonBddFilename);
                    }
                    catch (Rebex.Net.NetworkSessionException)
                    {
                        // Session-level network errors get the connection-check message instead of
                        // the raw exception text.
                        res.AddMessage(Constants.CheckConnection);
                        res.Success = false;
                        return res;
                    }
                    catch (Exception exc)
                    {
                        res.AddMessage(SynchHelper.SynchError + exc.Message);
                        res.Success = false;
                        return res;

                    }
                }

                    break;
                case Constants.DataStorageDbx:

                    // Dropbox receives the same two files in the same order, stopping at the first
                    // failed upload so flags stay unchanged.
                    var uploadRes1 = await DropBoxService.UploadBinaryFileAsync(stream, prodFilename);
                    if (!uploadRes1.Success)
                    {
                        res.AddMessage(uploadRes1.GetAllMessagesFormatted());
                        res.Success = false;
                        return res;
                    }

                    var uploadRes2 = await DropBoxService.UploadBinaryFileAsync(GetDbFileStream(),JsonBddFilename);
                    if (!uploadRes2.Success)
                    {
                        res.AddMessage(uploadRes2.GetAllMessagesFormatted());
                        res.Success = false;
                        return res;

                    }

                    break;
                default:
                    res.Success = false;
                    res.AddMessage(SynchHelper.SynchNotImplemented);
                    return res;
            }

            // Flags are updated only here, after both uploads succeeded, and the ids are exactly
            // those PrepareSynchData serialized.
            UpdateSentFlag(sndData.LstIds);
            res.AddMessage(string.Format(SynchHelper.UploadProductsSuccess, sndData.Count));
            res.Success = true;
            return res;
 
            }
            catch (Exception exc)
            {
                res.Success = false;
                res.AddMessage(exc.Message);
                return res;
            }
        }

        /// <summary>
        /// Builds p =&gt; !p.IsSent &amp;&amp; (p.OriginId == 0 || p.IsDirty) by hand and ANDs it
        /// onto an always-true start. A product is therefore selected when it has not been sent and
        /// either has no origin id or is dirty. For example, IsSent false, OriginId 12 and IsDirty
        /// false is skipped. Because the method is virtual, a subclass can replace the selection.
        /// </summary>
        protected virtual Expression<Func<Produit, bool>> GetFilterPredicate()
        {
            Expression<Func<Produit, bool>> mainPredicate = PredicateBuilder.True<Produit>();
            var p1 = Expression.Parameter(typeof(Produit), "p");
            var mainSubPredicate = Expression.Lambda<Func<Produit, bool>>(
                Expression.AndAlso(
                    Expression.Not(Expression.Property(p1, typeof(Produit).GetMethod("get_IsSent"))),
                    Expression.OrElse(
                        Expression.Equal(
                            Expression.Property(p1, typeof(Produit).GetMethod("get_OriginId")),
                            Expression.Constant(0, typeof(int))
                            ),
                        Expression.Property(p1, typeof(Produit).GetMethod("get_IsDirty")
                        )
                    )
                ), new ParameterExpression[]
                {
                     p1
                }
            );


            return PredicateBuilder.And(mainPredicate, mainSubPredicate);
        }

        /// <summary>
        /// Returns SnchData holding the JSON, the record count and the ids in LstIds. The filter
        /// query runs first even when ids are given. If it matches nothing, the method fails with
        /// an empty Json and the no-products message, whatever ids were passed.
        /// </summary>
        private OperationResultsWithData PrepareSynchData(IList<int> entitiesIds)
        {
            var res = new OperationResultsWithData();

            try
            {
                var jlist = new List<ExpProduitJson>();

                //get only the articles which are dirty or not sent for the first time
                var tempPred = GetFilterPredicate();

                // Only the ids of matching products are kept, and each record is reloaded by id
                // further down.
                var categories = _dataService.Get<Produit>(tempPred, true).Select(p => p.Id).ToList();

                if (!categories.Any())
                {
                    res.Success = false;
                    res.Data = new SnchData()
                    {
                        Json = string.Empty,
                        Count = 0
                    };
                    res.AddMessage(Constants.SynchNoProduits);
                    return res;
                }

                //si on a donné une liste d'ids filtrer evec
                if (entitiesIds == null )
                {
                    // With no ids from the caller, every filtered product is exported. Given ids
                    // are used as they are, without being checked against the filter. So with
                    // filter matches 3 and 7 and an input of [5], only product 5 is sent.
                    entitiesIds = categories;
                }

                var count = 0;

                entitiesIds.ForEach(i =>
                {
                    // One lookup is made per id. The export record copies the product field by
                    // field, sending the local Id as ScomPekey and OriginId as origkey.
                    var p = _dataService.GetById<Produit>(i);
                    var p1 = new ExpProduitJson
                    {
                        origkey = p.OriginId,
                        ScomPekey = p.Id,
                        code = p.Code,
                        reference = p.Reference,
                        codebarre = p.CodeBarre,
                        design = p.Designation,
                        tvaKey = p.TaxeId,
                        pmp = p.Pmp,
                        pv1 = p.PrixVente1,
                        pv2 = p.PrixVente2,
                        pv3 = p.PrixVente3,
                        pv4 = p.PrixVente4,
                        pv5 = p.PrixVente5,
                        emplKey = p.EmplKey,
                        famkey = p.FamKey,
                        sousfamkey = p.SousFamKey,
                        marquekey = p.MarqueKey,
                        statutkey = p.StatutKey,
                        Ordre = p.Ordre,
                        photo = p.Photo
                    };
                    jlist.Add(p1);
                    count++;
                });


                // This list is empty only when the caller passed an empty id list, since every id
                // adds one record.
                if (!jlist.Any())
                {
                    res.Success = false;
                    res.AddMessage(Constants.NoDataToSynch);
                    return res;
                }

                var jsonSettings = new JsonSerializerSettings();

                // Count equals the number of ids processed, for example 2 for [3, 7], and Synch
                // reports it in its success message.
                res.Data = new SnchData()
                {
                    Json = JsonConvert.SerializeObject(jlist, jsonSettings),
                    Count = count
                };

                ((SnchData)res.Data).LstIds.AddRange(entitiesIds);

                res.Success = true;
                return res;
            }
            catch (Exception exc)
            {
                res.Success = false;
                res.AddMessage(exc.Message);
                return res;
            }

        }
        #endregion

    }
}
