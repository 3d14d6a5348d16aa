/*
 * Loads JSON exports from a local import folder into the local database, and reads a settings file
 * into app preferences. ImportData checks the licence and the folder, then walks a fixed order of
 * file extensions chosen by ImportInfos.DataToGet. Reference tables go through the generic
 * ImportDatas, ImportDta and ImportWithMergeSynchData chain, while documents go through
 * ImportDataPieces and ImportChargementFiles. Products, tiers, colisages, taxes and modes are
 * imported before the documents that look them up. The folder path and the current ImportInfos are
 * held in fields that the helpers read, so ImportData must set them first; each
 * OperationResults-returning helper turns exceptions into a failed result, and the first failed
 * step ends the import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.JsonEntities;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    ///     Importer les données à partir du Répertoire LOCAL
    /// </summary>
    public class DataImporter : IDataImporter
    {
        /// <summary>
        /// Flush threshold for ImportDatas: when its running counter reaches a multiple of this
        /// value, the objects read so far are mapped and written, which keeps memory bounded for
        /// large files.
        /// </summary>
        private const int Batch = 2000;
        private readonly IDatabaseManager _databaseManager;
        private readonly IDataService _dataService;
        /// <summary>
        /// Import folder, resolved from the app directory at the start of each ImportData call and
        /// listed again by every import step below.
        /// </summary>
        private string _fPath;
        /// <summary>
        /// Built once in the constructor and shared by every deserialization in this class.
        /// </summary>
        private readonly JsonSerializerSettings _jSettings;
        private readonly ILicenseManager _licenseManager;
        /// <summary>
        /// Read for the synchronization switches, the seller id and TauxTimbre values stamped on
        /// documents, and the reports and syntheses paths copied into preferences.
        /// </summary>
        private readonly IAppSettings _localSettings;
        private readonly IPrefsService _prefsService;
        private readonly IMapper _mapper;
        private readonly IFileHelper _fileHelper;
        /// <summary>
        /// Options of the running ImportData call. ImportDta reads its SynchType, so it must be set
        /// before any batch is written, and two overlapping ImportData calls on one instance would
        /// overwrite each other's value.
        /// </summary>
        private ImportInfos _importInfos;
        /// <summary>
        /// Extensions that count as importable in the presence check of ImportData; this list is
        /// used only there and does not choose which files are read.
        /// </summary>
        private readonly string[] _arrJsonLoad = 
        {
            Constants.extEmpl, 
            Constants.extFam,
            Constants.extStaVis, 
            Constants.extPce, 
            Constants.extTva,
            Constants.extCodeSupp, 
            Constants.extColi, 
            Constants.extTiers, 
            Constants.extProd, 
            Constants.extChrg2, 
            Constants.extHis,
            Constants.extPromo
        };

        /// <summary>
        /// Stores the injected services and builds the JSON settings used by every read below.
        /// </summary>
        public DataImporter(IDataService dataService, IMapper mapper, IFileHelper fileHelper,
            IDatabaseManager databaseManager, ILicenseManager licenseManager, IAppSettings appSettings,
            IPrefsService prefsService)
        {
            _dataService = dataService;
            _mapper = mapper;
            _fileHelper = fileHelper;
            _databaseManager = databaseManager;
            _licenseManager = licenseManager;
            _localSettings = appSettings;
            _prefsService = prefsService;
            // InvariantCulture makes numbers parse the same way under any device locale, and
            // floating values are read as double. FloatFormatHandling only affects writing JSON.
            // With NullValueHandling.Ignore, a JSON null leaves the target property as the object
            // was constructed instead of assigning null.
            _jSettings = new JsonSerializerSettings {
                Culture = CultureInfo.InvariantCulture, 
                FloatParseHandling = FloatParseHandling.Double,
                FloatFormatHandling = FloatFormatHandling.DefaultValue,
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        /// <summary>
        /// Runs a whole import pass for importInfos and returns either the result of the last step
        /// that ran or the first failure. Exceptions thrown anywhere in the pass, such as
        /// Directory.GetFiles on a missing folder, end up as a failed result carrying the exception
        /// message.
        /// </summary>
        public async Task<OperationResults> ImportData(ImportInfos importInfos)
        {
            _fPath = _fileHelper.GetFromAppDir(Constants.LocalDirectoryImportPath);
            _importInfos = importInfos;
            var result = new OperationResults();
            try
            {
                // A failed licence check is returned as it is, before any file is touched.
                var validLicResult = await _licenseManager.Validate();
                if (!validLicResult.Success)
                    return validLicResult;
                
                // A path that names an existing file instead of a folder is refused here. A folder
                // that does not exist gets past this check, makes Directory.GetFiles throw, and
                // the catch below turns that into a failed result.
                if (!_fPath.HasValue(1) || File.Exists(_fPath))
                {
                    result.Success = false;
                    result.AddMessage(Constants.InvalidImportFoldername);
                    return result;
                }
                // Only the top folder is listed; subfolders are not searched.
                var files = Directory.GetFiles(_fPath);
                if (!files.Any())
                {
                    result.Success = false;
                    result.AddMessage(Constants.NoDataToImport);
                    return result;
                }
                var hasData = false;
                // Path.GetExtension keeps the leading dot and the == comparison below is case
                // sensitive, so a file whose extension differs only in letter case does not count.
                var exceptFiles = files.Select(Path.GetExtension);
                // hasData becomes true as soon as one file carries an extension from _arrJsonLoad.
                // Files with extRegion, extMode, extMrq, extSfam or extStatut are imported further
                // down but do not satisfy this check by themselves.
                foreach (var exceptFile in exceptFiles)
                    foreach (var jsonToLoad in _arrJsonLoad)
                        if (jsonToLoad == exceptFile)
                            hasData = true;
                if (!hasData)
                {
                    result.Success = false;
                    result.AddMessage(Constants.NoDataToImport);
                    return result;
                }
                // Piece types are set up before any document import, because ImportPieces and
                // ImportChargements fetch their PieceType by id.
                _databaseManager.InitPieceType();
                // Products go first because ImportPieces and ImportChargements look products up by
                // OriginId, and they drop or reject lines whose product is missing. Every matching
                // product file is imported, in the order Directory.GetFiles returns them.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var prodsFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extProd).ToList();
                    if (prodsFiles.Any())
                    {
                        // Each step overwrites result, so a successful pass returns the result of
                        // the last step that ran.
                        result = await ImportDatas<ProduitJson, Produit>(prodsFiles);
                        if (!result.Success)
                            return result;
                    }
                }

                // Tiers are imported before documents because ImportPieces resolves each
                // document's Tiers by OriginId; an unknown key leaves Tiers null.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Tiers
                    or Constants.DataToGet.Commandes)
                {
                    var tiersFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extTiers).ToList();
                    if (tiersFiles.Any())
                    {
                        result = await ImportDatas<TiersJson, Tiers>(tiersFiles);
                        if (!result.Success)
                            return result;
                    }
                }

                // Colisages come before documents, whose lines fetch their Colisage by id.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var colFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extColi).ToList();
                    if (colFiles.Any())
                    {
                        result = await ImportDatas<ColisageJson, Colisage>(colFiles);
                        if (!result.Success)
                            return result;
                    }

                }

                // Single-file categories take only the first matching file through FirstOrDefault,
                // and further files with the same extension are ignored. When no file matches,
                // FirstOrDefault yields null and the step is skipped.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var codeSuppFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extCodeSupp);
                    if (codeSuppFile.HasValue(1))
                        if (File.Exists(codeSuppFile))
                        {
                            result = await ImportDatas<CodeSuppJson, CodeSupp>(new List<string> {codeSuppFile});
                            if (!result.Success)
                                return result;
                        }
                }


                // Taxes, promotions, regions and modes are imported for All, Nomonclature and
                // Commandes but not for Chargements. Taxes and modes must exist before
                // ImportPieces looks them up by id.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Commandes)
                {
                    var taxesFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extTva);
                    if (taxesFile.HasValue(1))
                        if (File.Exists(taxesFile))
                        {
                            result = await ImportDatas<TaxeJson, Taxe>(new List<string> {taxesFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Commandes)
                {
                    var promosFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extPromo);
                    if (promosFile.HasValue(1))
                        if (File.Exists(promosFile))
                        {
                            result = await ImportDatas<PromotionJson, Promotion>( new List<string> {promosFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Commandes)
                {
                    var regionFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extRegion);
                    if (regionFile.HasValue(1))
                        if (File.Exists(regionFile))
                        {
                            result = await ImportDatas<RegionJson, Region>(new List<string> {regionFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Commandes)
                {
                    var modesFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extMode);
                    if (modesFile.HasValue(1))
                        if (File.Exists(modesFile))
                        {
                            result = await ImportDatas<ModeJson, Mode>(new List<string> {modesFile});
                            if (!result.Success)
                                return result;
                        }
                }

                // Documents are imported for All and Commandes, only after every table they
                // reference.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Commandes)
                {
                    var piecesFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extPce).ToList();
                    if (piecesFiles.Any())
                    {
                        result = await ImportDataPieces(piecesFiles);
                        if (!result.Success)
                            return result;
                    }
                }

                // Visit statuses are imported only on a full import.
                if (_importInfos.DataToGet is Constants.DataToGet.All)
                {
                    var statusFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extStaVis);
                    if (statusFile.HasValue(1))
                        if (File.Exists(statusFile))
                        {
                            result = await ImportDatas<StatutVisiteJson, StatutVisite>(new List<string> {statusFile});
                            if (!result.Success)
                                return result;
                        }
                }

                // The remaining nomenclature tables run after the documents; ImportPieces and
                // ImportChargements do not read them.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var fmlFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extFam);
                    if (fmlFile.HasValue(1))
                        if (File.Exists(fmlFile))
                        {
                            result = await ImportDatas<FamilleJson, Famille>(new List<string> {fmlFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var mrqFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extMrq);
                    if (mrqFile.HasValue(1))
                        if (File.Exists(mrqFile))
                        {
                            result = await ImportDatas<MarqueJson, Marque>(new List<string> {mrqFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var sfmlFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extSfam);
                    if (sfmlFile.HasValue(1))
                        if (File.Exists(sfmlFile))
                        {
                            result = await ImportDatas<SousFamilleJson, SousFamille>(new List<string> {sfmlFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var emplFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extEmpl);
                    if (emplFile.HasValue(1))
                        if (File.Exists(emplFile))
                        {
                            result = await ImportDatas<EmplacementJson, Emplacement>(new List<string> {emplFile});
                            if (!result.Success)
                                return result;
                        }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    var statutFile = Directory.GetFiles(_fPath).FirstOrDefault(x => Path.GetExtension(x) == Constants.extStatut);
                    if (statutFile.HasValue(1))
                        if (File.Exists(statutFile))
                        {
                            result = await ImportDatas<StatutJson, Statut>(new List<string> {statutFile});
                            if (!result.Success)
                                return result;
                        }
                }

                // Load and unload documents are imported only for a full import or a loadings
                // import.
                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Chargements)
                {
                    var inputpieceFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extChrg2).ToList();
                    if (inputpieceFiles.Any())
                    {
                        result = await ImportChargementFiles(inputpieceFiles);
                        if (!result.Success)
                            return result;
                    }
                }

                if (_importInfos.DataToGet is Constants.DataToGet.All or Constants.DataToGet.Nomonclature or Constants.DataToGet.Chargements
                    or Constants.DataToGet.Commandes)
                {
                    // Price history is imported last, and every matching file is read.
                    var histoPriceFiles = Directory.GetFiles(_fPath).Where(x => Path.GetExtension(x) == Constants.extHis).ToList();
                    if (histoPriceFiles.Any())
                    {
                        result = await ImportDatas<HistoPriceJson, HistoPrice>( histoPriceFiles);
                        if (!result.Success)
                            return result;
                    }
                }

            }
            catch (Exception e)
            {
                result.Success = false;
                result.AddMessage(e.Message);
            }
            return result;
        }
        
        /// <summary>
        /// Reads a settings JSON file and stores each top-level object it finds into preferences;
        /// when there are several objects, later ones overwrite earlier values. A blank name is
        /// refused before anything is opened, and a missing or unreadable file comes back as a
        /// failed result with the exception message.
        /// </summary>
        public async Task<OperationResults> LocallyImportConfig(string configFilename)
        {
            var result = new OperationResults();
            try
            {
                if (!configFilename.HasValue(1))
                {
                    result.Success = false;
                    result.AddMessage(Constants.ConfigFileNotSpecified);
                    return result;
                }
                // The using declarations dispose the reader and the stream when the try block
                // ends, including when an exception is thrown.
                using var file = new StreamReader(configFilename);
                using var reader = new JsonTextReader(file);
                while (await reader.ReadAsync())
                {
                    // Tokens other than the start of an object, such as an enclosing array, are
                    // skipped. LoadAsync then consumes the whole object, so the next read lands
                    // after it.
                    if (reader.TokenType != JsonToken.StartObject) continue;
                    var obj = await JObject.LoadAsync(reader);
                    // The JObject is turned back into text so that the deserialization goes
                    // through _jSettings.
                    var jsonDoc = JsonConvert.DeserializeObject<SettingsJson>(obj.ToString(), _jSettings);

                    //the insert will be asynchronous
                    await Task.Run(() => ImportSettingsValues(jsonDoc));
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.AddMessage(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Copies a SettingsJson into preferences, one key per field, then checkpoints the data
        /// service and reloads the app settings so the new values show through _localSettings. The
        /// reports and syntheses paths are taken from the current app settings, not from the file,
        /// so they are written back unchanged.
        /// </summary>
        private void ImportSettingsValues(SettingsJson settingsJson)
        {
            _prefsService.SetString(Constants.PrefsBddId, settingsJson.Bdd);
            // An empty CryptedPwd, or the literal "None", stores Constants.DefaultCryptedPwd
            // instead.
            _prefsService.SetString(Constants.PrefsCryptedPwd,string.IsNullOrEmpty(settingsJson.CryptedPwd) || settingsJson.CryptedPwd == "None"
                ? Constants.DefaultCryptedPwd : settingsJson.CryptedPwd);
            _prefsService.SetString(Constants.PrefsRaisonSociale, settingsJson.RaisonSociale);
            _prefsService.SetString(Constants.PrefsLine2, settingsJson.Line2);
            _prefsService.SetString(Constants.PrefsAdresse, settingsJson.Adresse);
            _prefsService.SetString(Constants.PrefsTel, settingsJson.Tel);
            _prefsService.SetString(Constants.PrefsFax, settingsJson.Fax);
            _prefsService.SetString(Constants.PrefsEmail, settingsJson.EtsEmail);
            _prefsService.SetString(Constants.PrefsSiteWeb, settingsJson.EtsWebPage);
            _prefsService.SetString(Constants.PrefsIdFisc, settingsJson.EtsIdFiscal);
            _prefsService.SetString(Constants.PrefsNif, settingsJson.EtsNIF);
            _prefsService.SetString(Constants.PrefsNis, settingsJson.EtsNIS);
            _prefsService.SetString(Constants.PrefsRc, settingsJson.EtsRC);
            _prefsService.SetString(Constants.PrefsAi, settingsJson.EtsArticle);
            _prefsService.SetString(Constants.PrefsCompte1, settingsJson.EtsNCompte);
            _prefsService.SetString(Constants.PrefsCompte2, settingsJson.EtsNCompte2);
            _prefsService.SetString(Constants.PrefsRemoteDirectoryImportPath, settingsJson.RemoteDirectoryImportPath);
            _prefsService.SetString(Constants.PrefsRemoteDirectoryExportPath, settingsJson.RemoteDirectoryExportPath);
            _prefsService.SetString(Constants.PrefsRemoteDirectoryPhotoPath,  settingsJson.RemoteDirectoryPhotosPath);
            _prefsService.SetString(Constants.PrefsRemoteDirectoryReportsPath,  _localSettings.RemoteDirectoryReportsPath);
            _prefsService.SetString(Constants.PrefsRemoteDirectorySynthesesPath, _localSettings.RemoteDirectorySynthesesPath);
            _prefsService.SetInt(Constants.PrefsVendeurId, settingsJson.VendeurKey);
            _prefsService.SetString(Constants.PrefsVendeurNom, settingsJson.VendeurNom);
            _prefsService.SetString(Constants.PrefsVendeurCode, settingsJson.VendeurCode);
            // The reload comes after every SetString and SetInt call so that it sees all of the
            // new values.
            _dataService.Checkpoint();
            _localSettings.LoadAllSettings();
        }

        /// <summary>
        /// Streams each file, collects the deserialized TJson objects and hands them to ImportDta
        /// in batches. The first exception stops all remaining files and is returned as a failed
        /// result. Write calls already made for earlier batches are not undone here.
        /// </summary>
        private async Task<OperationResults> ImportDatas<TJson, TEntity>(IEnumerable<string> filesDir) where TEntity : class, IEntityEx
        {
            var result =  new OperationResults();
            try
            {
                foreach (var jname in filesDir)
                {
                    // Each file gets its own reader and list, and both are disposed when its loop
                    // iteration ends.
                    using var file = new StreamReader(jname);
                    using var reader = new JsonTextReader(file);
                    var list = new List<TJson>();
                    var i = 0;
                    // i counts every token this outer reader returns, not only objects. LoadAsync
                    // consumes each object's inner tokens, so for a file shaped as one array of
                    // objects, i is 1 at the opening bracket and k+1 at the k-th object. The first
                    // flush therefore comes after 1999 objects, and later flushes come every 2000.
                    while (await reader.ReadAsync())
                    {
                        i++;
                        if (reader.TokenType != JsonToken.StartObject) continue;
                        var obj = await JObject.LoadAsync(reader);
                        list.Add(JsonConvert.DeserializeObject<TJson>(obj.ToString(), _jSettings));
                        
                        if (i%Batch == 0)
                            ImportDta<TJson, TEntity>(list);
                    }
                    // Whatever is left after the last flush is written when the file ends.
                    // ImportDta clears the list, so a file whose count ends exactly on a flush
                    // does not write anything twice.
                    if (list.Count > 0)
                        ImportDta<TJson, TEntity>(list);
                }
            }
            catch (Exception e)
            {
                result.AddMessage(e.Message);
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// Maps one batch to entities and writes it according to the call's SynchType: Clean
        /// appends everything with AddBulk, and Update merges by key. Any other SynchType throws
        /// ArgumentOutOfRangeException, which ImportDatas reports as a failure.
        /// </summary>
        private void ImportDta<TJson, TEntity>(List<TJson> list) where TEntity : class, IEntityEx
        {
            var entities = _mapper.Map<IEnumerable<TJson>, IEnumerable<TEntity>>(list);
            string type = GetProdTiersType<TEntity>();
            switch (_importInfos.SynchType)
            {
                case Constants.SynchType.Clean:
                    _dataService.AddBulk(entities);
                    break;
                case Constants.SynchType.Update:
                    ImportWithMergeSynchData(entities, type);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Clearing lets ImportDatas refill the same list for the next batch without resending
            // rows already written.
            list.Clear();
        }
        
        /// <summary>
        /// Splits a batch into new and existing rows by calling TryGetEntity with the lookup field
        /// name. New rows are always added. Existing rows are updated only when HasSettings allows
        /// it, which happens only for Produit and Tiers; for every other type, existing rows are
        /// left as they are. Example: a batch of 3 products, 1 of them already stored, with
        /// IsUpdateProdExtraInfos false, adds 2 and updates none.
        /// </summary>
        private void ImportWithMergeSynchData<TEntity>(IEnumerable<TEntity> entities, string type) where TEntity : class, IEntityEx
        {
            var toAdd = new List<TEntity>();
            var toUpdate = new List<TEntity>();
            var hasSettings = HasSettings<TEntity>();
            foreach (var entity in entities)
            {
                var entityVar = _dataService.TryGetEntity(entity, type);
                if (entityVar == null)
                {
                    toAdd.Add(entity);
                    continue;
                }
                if (!hasSettings) continue;
                // Copying the stored Id onto the incoming entity makes UpdateBulk target the
                // existing row with the imported values.
                entity.Id = entityVar.Id;
                toUpdate.Add(entity);
            }
            if (toAdd.Any()) _dataService.AddBulk(toAdd);
            if (toUpdate.Any() && hasSettings) _dataService.UpdateBulk(toUpdate);
        }

        /// <summary>
        /// Returns the property name "OriginId" for Produit and Tiers and an empty string for every
        /// other type; ImportWithMergeSynchData passes this value to TryGetEntity.
        /// </summary>
        private string GetProdTiersType<TEntity>()
        {
            // The lookup field is the head-office key that both records carry.
            if (typeof(TEntity) == typeof(Produit))
                return nameof(Produit.OriginId);
            if (typeof(TEntity) == typeof(Tiers))
                return nameof(Tiers.OriginId);
            return string.Empty;
        }

        /// <summary>
        /// Per-type switch, taken from the app settings, that decides whether existing rows are
        /// overwritten during an Update import; it is false for every type besides Produit and
        /// Tiers.
        /// </summary>
        private bool HasSettings<TEntity>()
        {
            if (typeof(TEntity) == typeof(Produit))
                return _localSettings.IsUpdateProdExtraInfos;
            if (typeof(TEntity) == typeof(Tiers))
                return _localSettings.IsUpdateTiersExtraInfos;
            return false;
        }

        /// <summary>
        /// Imports ChargementJson files one by one, each turned into pieces by ImportChargements on
        /// a thread-pool thread. It returns the result of the last file, or of the first file that
        /// fails.
        /// </summary>
        private async Task<OperationResults> ImportChargementFiles(IEnumerable<string> filesDir)
        {
            var result =  new OperationResults();
            try
            {
                foreach (var jname in filesDir)
                {
                    using var file = new StreamReader(jname);
                    using var reader = new JsonTextReader(file);
                    var list = new List<ChargementJson>();

                    while (await reader.ReadAsync())
                    {
                        if (reader.TokenType != JsonToken.StartObject) continue;

                        var obj = await JObject.LoadAsync(reader);
                        list.Add(JsonConvert.DeserializeObject<ChargementJson>(obj.ToString(), _jSettings));
                    }
                    // The whole file is read into memory before the insert, since documents can
                    // only be built once all of their rows are known. A failed file stops the
                    // remaining files.
                    if (list.Count>0)
                        await Task.Run(() => result = ImportChargements(list));
                    // result is assigned inside the Task.Run lambda and is read here only after
                    // the await has completed.
                    if (!result.Success)
                        return result;
                }
            }
            catch (Exception e)
            {
                result.AddMessage(e.Message);
                result.Success = false;
            }
            return result;
        }
        
        /// <summary>
        /// Imports InputPieceJson files one at a time, each converted into documents by
        /// ImportPieces on the calling thread.
        /// </summary>
        private async Task<OperationResults> ImportDataPieces(IEnumerable<string> filesDir)
        {
            var result =  new OperationResults();
            try
            {
                foreach (var jname in filesDir)
                {
                    using var file = new StreamReader(jname);
                    using var reader = new JsonTextReader(file);
                    var list = new List<InputPieceJson>();
                    
                    while (await reader.ReadAsync())
                    {
                        if (reader.TokenType != JsonToken.StartObject) continue;

                        var obj = await JObject.LoadAsync(reader);
                        list.Add(JsonConvert.DeserializeObject<InputPieceJson>(obj.ToString(), _jSettings));
                    }
                    // The whole file is loaded before grouping, so rows from one document must
                    // appear in the same file. A failed file stops the remaining files.
                    if (list.Count>0)
                        result = ImportPieces(list);
                    if (!result.Success)
                        return result;
                }
            }
            catch (Exception e)
            {
                result.AddMessage(e.Message);
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// Groups order rows into documents: rows sharing all seven header fields become one Piece,
        /// and each row becomes one of its lines. Example: 5 rows with the same header values plus
        /// 2 with a different PieceLbl give two pieces, of 5 and 2 lines. Each Piece is saved by
        /// its own Add call, so pieces added before an exception are not removed when the catch
        /// reports the failure.
        /// </summary>
        private OperationResults ImportPieces(List<InputPieceJson> inputsPiece)
        {
            var result = new OperationResults();
            try
            {
                 inputsPiece.GroupBy(x => new {x.PieceOrigKey, x.PieceDate, x.PieceModeKey, x.TiersKey, x.PieceLbl, x.PieceRef, x.PieceTypeKey})
                     .Select(y => new 
                     {y.Key.PieceOrigKey, y.Key.PieceDate, y.Key.PieceModeKey, y.Key.TiersKey, y.Key.PieceLbl, y.Key.PieceRef, y.Key.PieceTypeKey,
                         InpPiecesDetails = y.ToList().Select(d=> new SimpleDetail { ProdId = d.ProdKey, ColisId = d.ColisOrigKey, TaxeId = d.ProdTvaKey,
                                Qte = d.PieceDetQte, QteColis = d.PieceDetQteColis, Prix = d.PieceDetPu }).ToList()
                     })
                     .ForEach(x =>
                     {
                         // Tiers and products are matched by their OriginId, while the mode, type,
                         // taxe and colisage are fetched by primary key using the incoming key.
                         // CmdId and PieceOrigKey both receive PieceOrigKey.
                         var piece = new Piece
                         {
                             Date = x.PieceDate,
                             Label = x.PieceLbl,
                             CmdId = x.PieceOrigKey,
                             IsLivree = false,
                             IsSynchronized = true,
                             PieceOrigKey = x.PieceOrigKey,
                             Tiers = _dataService.Get<Tiers>(t => t.OriginId == x.TiersKey).FirstOrDefault(),
                             ModePaiement = _dataService.GetById<Mode>(x.PieceModeKey),
                             Type = _dataService.GetById<PieceType>(x.PieceTypeKey),
                             VendeurId = _localSettings.VendeurId,
                             Details = new List<PieceDetail>()
                         };
                         
                         // A line whose product key is not found is skipped silently, and the
                         // piece is still saved with its other lines; a piece whose lines are all
                         // skipped is saved with no details.
                         x.InpPiecesDetails.ForEach(y =>
                         {
                             var produit = _dataService.Get<Produit>(p => p.OriginId == y.ProdId).FirstOrDefault();
                             if (produit == null)
                                 return;
                             // Prix feeds both PuHtInit and PuHt with no discount, so the line
                             // keeps the imported unit price. The product fields are copied onto
                             // the line as they are stored.
                             var pieceDet = new PieceDetail
                             {
                                 ProduitId = produit.Id,
                                 ProduitCode = produit.Code,
                                 ProduitRef = produit.Reference,
                                 ProduitCb = produit.CodeBarre,
                                 ProduitDesign = produit.Designation,
                                 ProduitOrigId = produit.OriginId,
                                 ProduitEmplKey = produit.EmplKey,
                                 ProduitTaxeId = produit.TaxeId,
                                 ProduitPrixVente1 = produit.PrixVente1,
                                 ProduitPrixVente2 = produit.PrixVente2,
                                 ProduitPrixVente3 = produit.PrixVente3,
                                 ProduitPrixVente4 = produit.PrixVente4,
                                 ProduitPrixVente5 = produit.PrixVente5,
                                 Taxe = _dataService.GetById<Taxe>(y.TaxeId),
                                 Colisage = _dataService.GetById<Colisage>(y.ColisId),
                                 Qte = y.Qte,
                                 QteColis = y.QteColis,
                                 PuHtInit = y.Prix,
                                 Rist = 0,
                                 RistPourcent = 0,
                                 PuHt = y.Prix
                             };
                             // Each line is computed before it is added, and CalcTotals runs only
                             // after all lines are in place.
                             pieceDet.Calc(false);
                             piece.Details.Add(pieceDet);
                         });
                         // TauxTimbre and MaxValueTimbre from the app settings are applied before
                         // CalcTotals runs.
                         piece.SetTauxTimbre(_localSettings.TauxTimbre);
                         piece.SetMaxTauxTimbre(_localSettings.MaxValueTimbre);
                         piece.CalcTotals();
                         // Nothing is recorded as paid: Versement is zero and Reste takes the full
                         // Net.
                         piece.Versement = 0;
                         piece.Reste = piece.Net;
                         _dataService.Add(piece);
                     });
            }
            catch (Exception e)
            {
                result.AddMessage(e.Message);
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// Turns loading rows into documents: rows sharing ChgOrigKey, ChgDate, ChgLbl, ChgRef and
        /// IsChrg form one Piece, with one line per row. Unlike ImportPieces, a missing product
        /// throws, and the catch returns a failed result; pieces of earlier groups have already
        /// been passed to Add by then.
        /// </summary>
        private OperationResults ImportChargements(List<ChargementJson> chargements)
        {
            var result = new OperationResults();
            try
            {
                chargements.GroupBy(x => new {x.ChgOrigKey, x.ChgDate, x.ChgLbl, x.ChgRef, x.IsChrg})
                    .Select(y => new {y.Key.ChgOrigKey, y.Key.ChgDate, y.Key.ChgLbl, y.Key.ChgRef, y.Key.IsChrg, ProdDetails = y.ToList()
                        .Select(z => new SimpleDetail {ProdId = z.ProdKey, Qte = z.ChgQte}).ToList()})
                    .ForEach(z =>
                    {
                        // IsChrg 0 selects PieceType id 14 and any other value selects id 13. The
                        // piece is flagged IsChrgDechrg and not approved, and it gets no tiers or
                        // payment mode.
                        var pce = new Piece
                        {
                            Date = z.ChgDate,
                            Label = z.ChgLbl,
                            IsLivree = false,
                            IsSynchronized = true,
                            PieceOrigKey = z.ChgOrigKey,
                            Type = z.IsChrg == 0 ? _dataService.GetById<PieceType>(14) 
                                : _dataService.GetById<PieceType>(13),
                            IsChrgDechrg = true,
                            IsApproved = false,
                            VendeurId = _localSettings.VendeurId,
                            Details = new List<PieceDetail>()
                        };
                        
                        z.ProdDetails.ForEach(d =>
                        {
                            var produit = _dataService.Get<Produit>(p => p.OriginId == d.ProdId).FirstOrDefault();
                            if (produit == null)
                                throw new ArgumentException(Constants.ChargementProdsNotFound);
                            
                            // Lines carry only product data and the quantity: no tax, colisage or
                            // price is set, and ProduitTaxeId is forced to 0.
                            var det = new PieceDetail
                            {
                                ProduitId = produit.Id,
                                ProduitCode = produit.Code,
                                ProduitRef = produit.Reference,
                                ProduitCb = produit.CodeBarre,
                                ProduitDesign = produit.Designation,
                                ProduitOrigId = produit.OriginId,
                                ProduitEmplKey = produit.EmplKey,
                                ProduitTaxeId = 0,
                                ProduitPrixVente1 = produit.PrixVente1,
                                ProduitPrixVente2 = produit.PrixVente2,
                                ProduitPrixVente3 = produit.PrixVente3,
                                ProduitPrixVente4 = produit.PrixVente4,
                                ProduitPrixVente5 = produit.PrixVente5,
                                Taxe = null,
                                Colisage = null,
                                Qte = d.Qte
                            };
                            det.Calc(false);
                            pce.Details.Add(det);
                        });
                        // No TauxTimbre values are set on these pieces before their totals are
                        // computed, unlike in ImportPieces.
                        pce.CalcTotals();
                        pce.Versement = 0;
                        pce.Reste = pce.Net;
                        _dataService.Add(pce);
                    });
            }
            catch (Exception e)
            {
                result.AddMessage(e.Message);
                result.Success = false;
            }
            return result;
        }
        
    }
}
