/*
 * Loads print report models, with their named variables and labels, from a JSON resource embedded
 * in the assembly and then from JSON and HTML files in a per-user reports folder, merging every
 * source into one shared PrintModels instance. Later sources replace earlier entries with the same
 * key or Id, so user files override the embedded defaults. After merging, placeholder tokens in
 * each model's content are replaced with variable and label values. The constructor runs this load
 * synchronously, and Init runs it again, while callers look up models by Id or by predicate.
 * Report and logo imports are sent to the FTP or Dropbox service, chosen by the configured data
 * storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Diacritics;
using Newtonsoft.Json;
using Qualatra.Core;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;

namespace Qualatra.Infrastructure.Services
{
    public class PrintReports : IPrintReports
    {
        #region Constructor

        public PrintReports(IFileHelper fileHelper, IDiacriticsMapper diacriticsMapper, IFtpService ftpService,
            IPrefsService prefsService, IAppSettings appSettings, IDropBoxService dropBoxService)
        {
            _fileHelper = fileHelper;
            _diacritics = diacriticsMapper;
            _ftpService = ftpService;
            _prefsService = prefsService;
            _appSettings = appSettings;
            _dropBoxService = dropBoxService;
            // The instance is created before the load runs because the loading and merging code
            // fills this object's lists rather than building new ones.
            _models = new PrintModels();
            // The models load once here, so the pickers and the prints find them from the start.
            Task.Run(ImportReportsPersoInternal).GetAwaiter().GetResult();
        }

        #endregion

        #region IPrintReports ==================================================================

        public PrintModel GetModel(string id)
        {
            // Returns the first model whose Id matches exactly, or null when nothing matches or no
            // model list exists.
            if (_models?.Models == null)
                return null;
            return _models.Models.FirstOrDefault(_ => _.Id == id);
        }

        public async Task<OperationResults> Init(bool cleanFolder = true)
        {
            // Clears and rebuilds the whole model set, reading the embedded resource and the
            // reports folder again.
            return await ImportReportsPersoInternal();
        }

        public IList<PrintModel> GetModels(Func<PrintModel, bool> predicate)
        {
            if (_models == null)
                return null;
            if (_models.Models == null)
                return null;

            // The filtered models are copied into a new list, so a caller can change it without
            // changing the shared collection.
            return _models.Models.Where(predicate).ToList();
        }

        #endregion

        #region Private methods

        private string RemoveDiacriticsAndUppercase(string s)
        {
            // Null and empty strings come back unchanged.
            if (string.IsNullOrEmpty(s))
                return s;

            var stringResult = s;

            // The preferences are read on every call, so labels reflect the settings in force when
            // they are merged. For example, with both options on, "été" becomes "ete" and then
            // "ETE".
            if (_prefsService.GetBool(Constants.PrefsRemoveDiacritics, false))
            {
                stringResult = _diacritics.RemoveDiacritics(stringResult);
            }

            if (_prefsService.GetBool(Constants.PrefsAlwaysPrintInUppercase, false))
            {
                // ToUpper follows the current culture's casing rules.
                stringResult = stringResult.ToUpper();
            }

            return stringResult;
        }

        private void RemoveAllPseudoLabelsAndVariables()
        {
            if (_models == null) return;
            if (!_models.Variables.Any()) return;

            // Variables are replaced before labels, so a variable value that contains a LBLkeyLBL
            // token is then filled by the label pass. For example, variable Title with value
            // "LBLNameLBL" and label Name with value "CLIENT" turn "##Title##" into "CLIENT".
            _models.Variables.ForEach(KeyValue =>
            {
                string oldString = "##" + KeyValue.Key + "##";
                _models.Models.ForEach(RptModel => { RptModel.Content = RptModel.Content.Replace(oldString, KeyValue.Value); });
            });

            _models.Labels.ForEach(keyValue =>
            {
                string oldString = "LBL" + keyValue.Key + "LBL";
                _models.Models.ForEach(RptModel => { RptModel.Content = RptModel.Content.Replace(oldString, keyValue.Value); });
            });
        }

        /// <summary>
        /// Folds one parsed source into the shared _models lists. An existing entry whose key or Id
        /// matches an incoming one is removed first, so the most recently merged source wins.
        /// </summary>
        private void MergeRptModelsVariables(PrintModels models)
        {
            var mergedVariables = new List<KeyValuePair<string, string>>();
            var mergedLabels = new List<KeyValuePair<string, string>>();

            models.Variables.ForEach(keyVal =>
            {
                KeyValuePair<string, string> objToRemove2 = _models.Variables.FirstOrDefault(_ => _.Key == keyVal.Key);
                // KeyValuePair is a struct, so FirstOrDefault returns a pair with a null Key when
                // nothing matches. This null check is how a missing key is detected.
                if (objToRemove2.Key != null)
                    _models.Variables.RemoveAt(_models.Variables.IndexOf(objToRemove2));
                mergedVariables.Add(new KeyValuePair<string, string>(keyVal.Key, keyVal.Value));
            });
            // New pairs are appended after the loop, so replaced variables move to the end of the
            // list.
            if (mergedVariables.Any())
                _models.Variables.AddRange(mergedVariables);

            models.Labels.ForEach(keyVal =>
            {
                KeyValuePair<string, string> objToRemove2 = _models.Labels.FirstOrDefault(_ => _.Key == keyVal.Key);
                if (objToRemove2.Key != null)
                    _models.Labels.RemoveAt(_models.Labels.IndexOf(objToRemove2));
                // Only label values get diacritic removal and uppercasing. Variable values are
                // stored exactly as read.
                mergedLabels.Add(new KeyValuePair<string, string>(keyVal.Key, RemoveDiacriticsAndUppercase(keyVal.Value)));
            });
            if (mergedLabels.Any())
                _models.Labels.AddRange(mergedLabels);

            models.Models.ForEach(orRptModel =>
            {
                PrintModel objToRemove = _models.Models.FirstOrDefault(_ => _.Id == orRptModel.Id);
                if (objToRemove != null)
                    _models.Models.RemoveAt(_models.Models.IndexOf(objToRemove));
                _models.Models.Add(orRptModel);
            });
        }

        #endregion

        #region IPrintReports ==================================================================

        /// <summary>
        /// An unknown storage type or an exception returns a result with Success false.
        /// </summary>
        public async Task<OperationResults> ImportReportsPerso()
        {
            var result = new OperationResults();
            try
            {
                // The storage setting is lowercased before it is compared with the constants, and
                // a null setting falls through to the default branch.
                switch (_appSettings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:
                        // The storage service's own result is returned unchanged. This method only
                        // adds a result when no storage matches or an exception is thrown.
                        return await _ftpService.GetReportsPerso();
                    case Constants.DataStorageDbx:
                        return await _dropBoxService.GetReportsPerso();
                    default:
                        result.Success = false;
                        result.AddMessage(AppText.NoDataStorageInViewDetail);
                        break;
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
        /// Handles the same storage choice and failures as ImportReportsPerso.
        /// </summary>
        public async Task<OperationResults> ImportLogo()
        {
            var result = new OperationResults();
            try
            {
                // The same storage choice as in ImportReportsPerso picks where the logo comes
                // from.
                switch (_appSettings.DataStorage?.ToLower())
                {
                    case Constants.DataStorageFtp:
                        return await _ftpService.GetLogoAsync();
                    case Constants.DataStorageDbx:
                        return await _dropBoxService.GetLogoAsync();
                    default:
                        result.Success = false;
                        result.AddMessage(AppText.NoDataStorageInViewDetail);
                        break;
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
        /// Rebuilds _models in a fixed order: clear everything, merge the embedded JSON, merge each
        /// file in the reports folder, then substitute placeholders. Any exception stops the load
        /// at that point, keeps what was already merged, skips substitution and returns Success
        /// false with the exception message.
        /// </summary>
        private async Task<OperationResults> ImportReportsPersoInternal()
        {
            var results = new OperationResults();
            try
            {
                // Clearing first means running the load again rebuilds the set instead of stacking
                // duplicate entries.
                _models.Variables.Clear();
                _models.Labels.Clear();
                _models.Models.Clear();

                JsonSerializerSettings settings = new JsonSerializerSettings();

                var assembly = typeof(PrintReports).GetTypeInfo().Assembly;
                Stream jsonAssemblyStream = assembly.GetManifestResourceStream("Qualatra.ReportsVar.json");
                // When the resource is missing, the embedded stage is skipped and only folder
                // files contribute.
                if (null != jsonAssemblyStream)
                {
                    using (var reader = new StreamReader(jsonAssemblyStream))
                    {
                        string json = await reader.ReadToEndAsync();
                        // Newly constructed settings are passed, so deserialization uses
                        // Json.NET's default behavior.
                        PrintModels models = JsonConvert.DeserializeObject<PrintModels>(json, settings);
                        MergeRptModelsVariables(models); //parse original embedded models
                    }
                }

                //parse generated models at printerReportsPerso folder
                var userFolderReportsPerso = _fileHelper.GetReportsPersoDir();
                // Files are merged in the order GetFiles returns them, and a later file overrides
                // an earlier one with the same key or Id.
                if (Directory.Exists(userFolderReportsPerso))
                    Directory.GetFiles(userFolderReportsPerso).ToList().ForEach(fileName =>
                    {
                        //generated filename has json extension
                        if (File.Exists(fileName) && fileName.EndsWith(Constants.extJson))
                        {
                            // A JSON file can carry variables, labels and models together, in the
                            // same shape as the embedded resource.
                            PrintModels models = JsonConvert.DeserializeObject<PrintModels>(File.ReadAllText(fileName), settings);
                            MergeRptModelsVariables(models);
                        }

                        //generated filename has html extension
                        if (File.Exists(fileName) && fileName.EndsWith(Constants.ReportsVarHtmlPieceExtension))
                        {
                            // An HTML file contributes one model and no variables or labels. Empty
                            // lists are passed so that the merge loops have something to iterate.
                            PrintModels models = new PrintModels { Labels = new List<KeyValuePair<string, string>>(), Variables = new List<KeyValuePair<string, string>>() };

                            // The model Id is the file name with its last extension removed, so
                            // putting a file with the same name in this folder replaces the model
                            // that has that Id.
                            models.Models.Add(new PrintModel
                            {
                                Id = Path.GetFileNameWithoutExtension(fileName),
                                Target = Constants.PrintTypeRptHtmlPiece,
                                Description = "Report from a configuration file",
                                UseGrp = false,
                                Detail = string.Empty,
                                Content = File.ReadAllText(fileName)
                            });
                            MergeRptModelsVariables(models);
                        }

                        //generated filename has html extension
                        if (File.Exists(fileName) && fileName.EndsWith(Constants.ReportsVarHtmlTransactionExtension))
                        {
                            PrintModels models = new PrintModels { Labels = new List<KeyValuePair<string, string>>(), Variables = new List<KeyValuePair<string, string>>() };
                            // Same as the HTML piece branch above, except that the model is
                            // targeted as a transaction report.
                            models.Models.Add(new PrintModel
                            {
                                Id = Path.GetFileNameWithoutExtension(fileName),
                                Target = Constants.PrintTypeRptHtmlTransact,
                                Description = "Report from a configuration file",
                                UseGrp = false,
                                Detail = string.Empty,
                                Content = File.ReadAllText(fileName)
                            });
                            MergeRptModelsVariables(models);
                        }
                    });

                // Substitution runs once, after every source is merged, so tokens use the final
                // merged values.
                RemoveAllPseudoLabelsAndVariables();
                return results;
            }
            catch (Exception e)
            {
                results.Success = false;
                results.AddMessage(e.Message);
                return results;
            }
        }

        public string GetContentHtml(string id)
        {
            if (_htmlContent.Count == 0)
                return string.Empty;
            // Returns an empty string when the id has no stored content.
            return _htmlContent.TryGetValue(id, out var str) ? str : string.Empty;
        }

        public IList<string> GetHtmlFiles()
        {
            return null;
        }
        #endregion


        private readonly IFileHelper _fileHelper;
        private readonly IDiacriticsMapper _diacritics;
        private readonly IFtpService _ftpService;
        private readonly IPrefsService _prefsService;
        private readonly IAppSettings _appSettings;
        private readonly IDropBoxService _dropBoxService;
        private IDictionary<string, string> _htmlContent = new Dictionary<string, string>();
        /// <summary>
        /// Shared by the loading, merging and lookup methods. The field is readonly, but its lists
        /// are cleared and refilled whenever the models are loaded.
        /// </summary>
        private readonly PrintModels _models;
    }
}
