/*
 * Lets the user choose a print model, and for document and loading-list contexts a sort order,
 * then returns the choice to the calling page. Initialize requires a print context and an entity
 * id, and ConstruiModels fills Models with the report models for that context and preselects the
 * configured default. For Doc and Chrg it also loads sort types and fields and restores the last
 * sort choice from preferences. ReturnPrintParams copies the selection into PrintParams, saves the
 * sort choice back to preferences and navigates back with PrintParams.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class PopPrintParamsPageViewModel : NavigationViewModel
    {

        /// <summary>
        /// Has no change notification; it is created once in the constructor and filled only in
        /// ReturnPrintParams.
        /// </summary>
        private PrintParams _printParams;
        public PrintParams PrintParams
        {
            get { return _printParams; }
            set { _printParams = value; }
        }
        private readonly IPrintReports _printReports;
        private readonly IPrefsService _prefService;

        /// <summary>
        /// Position of SelectedModel in Models, or -1 when no model matched the configured default.
        /// </summary>
        private int _selectedIndex;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        private PrintModel _model;
        public PrintModel SelectedModel
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        public PopPrintParamsPageViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _printReports = dependencyAg.PrintReports;
            _prefService = dependencyAg.PrefsService;
            PrintParams = new PrintParams();
            Title = Constants.PrintOptionsTitle;
        }

        private DelegateCommand _returnPrintParamsCommand;

        public DelegateCommand ReturnPrintParamsCommand =>
            _returnPrintParamsCommand ?? (_returnPrintParamsCommand = new DelegateCommand(ReturnPrintParams, CanReturnPrintParams));

        private async void ReturnPrintParams()
        {
            // With no model selected the command does nothing and the popup stays open.
            if (SelectedModel != null)
            {
                PrintParams.ModelId = SelectedModel.Id;
                PrintParams.EntityId = _EntityId;
                if (IsPrintDoc)
                {
                    // The stored int is cast straight to the Sorted enum, so SelectedSortType
                    // holds the enum's numeric value.
                    PrintParams.TypeSort = (Constants.Sorted)SelectedSortType;
                    PrintParams.OrderBy = SelectedSortField;

                    // Saving here lets ConstruiModels restore the same sort on the next opening.
                    // Doc and Chrg read the same two keys, so a choice made in one shows up in the
                    // other.
                    _prefService.SetInt(Constants.PrefsPrintSortType, (int)PrintParams.TypeSort);
                    _prefService.SetString(Constants.PrefsPrintSortField, PrintParams.OrderBy);
                }
                var navigationParameters = new NavigationParameters
                {
                    {Constants.PrintParams,PrintParams}
                };

                await NavigationService.GoBackAsync(navigationParameters);
            }
        }

        private string _selectedSortField;

        /// <summary>
        /// Read only when IsPrintDoc is true; other contexts send no sort field.
        /// </summary>
        public string SelectedSortField
        {
            get { return _selectedSortField; }
            set { SetProperty(ref _selectedSortField, value); }
        }


        private int _selectedSortType;

        public int SelectedSortType
        {
            get { return _selectedSortType; }
            set { SetProperty(ref _selectedSortType, value); }

        }




        /// <summary>
        /// Index into SortFields restored from preferences; it keeps its previous value when the
        /// saved field is not in the list.
        /// </summary>
        private int _fieldSelectedIndex;
        /// <summary>
        ///  The picker SelectedIndex value
        /// </summary>
        public int FieldSelectedIndex
        {
            get => _fieldSelectedIndex;
            set => SetProperty(ref _fieldSelectedIndex, value);
        }

        private int _typeSortSelectedIndex;
        /// <summary>
        ///  The picker SelectedIndex value
        /// </summary>
        public int TypeSortSelectedIndex
        {
            get => _typeSortSelectedIndex;
            set => SetProperty(ref _typeSortSelectedIndex, value);
        }



        private int _EntityId;
        /// <summary>
        /// Both parameters are required, and a missing one throws before any model is loaded. The
        /// casts need a boxed EnumPrintContext and a boxed int.
        /// </summary>
        protected override void Initialize(Prism.Navigation.INavigationParameters parameters)
        {
            if (parameters.ContainsKey(Constants.PrintContextParam) == false)
            {
                throw new ArgumentNullException(null, Constants.DataCannotBeNull);
            }

            if (parameters.ContainsKey(Constants.IdParam) == false)
            {
                throw new ArgumentNullException(null, Constants.DataCannotBeNull);
            }

            var printContext = (Constants.EnumPrintContext)parameters[Constants.PrintContextParam];
            ConstruiModels(printContext);

            // Kept only so ReturnPrintParams can copy it into PrintParams.EntityId.
            _EntityId = (int)parameters[Constants.IdParam];
        }


        private System.Collections.ObjectModel.ObservableCollection<PrintModel> _models;
        public System.Collections.ObjectModel.ObservableCollection<PrintModel> Models
        {
            // Created on first access and never replaced, so the view stays bound to one
            // collection that ConstruiModels clears and refills.
            get => _models ?? (_models = new System.Collections.ObjectModel.ObservableCollection<PrintModel>());
        }


        private bool _isPrintDoc;
        public bool IsPrintDoc
        {
            get => _isPrintDoc;
            set => SetProperty(ref _isPrintDoc, value);
        }


        private ObservableRangeCollection<Core.Entities.Extra.SortType> _sortTypes;
        public ObservableRangeCollection<Core.Entities.Extra.SortType> SortTypes
        {
            get => _sortTypes ?? (_sortTypes = new ObservableRangeCollection<Core.Entities.Extra.SortType>());
        }

        private ObservableRangeCollection<string> _sortFields;
        public ObservableRangeCollection<string> SortFields
        {
            get => _sortFields ?? (_sortFields = new ObservableRangeCollection<string>());
        }



        void ConstruiModels(Constants.EnumPrintContext printContext)
        {
            // Clears the state of an earlier call: no sort type selected and sort options hidden
            // until the Doc or Chrg branch turns them on.
            TypeSortSelectedIndex = -1;
            IsPrintDoc = false;
            Models.Clear();

            switch (printContext)
            {
                case Constants.EnumPrintContext.Doc:

                    // Models with an empty Target are generic and appear in every context. Others
                    // appear only where Target, lowercased, equals this context's report type. The
                    // list is ordered by Id.
                    ListExtensions.ForEach(_printReports.GetModels(
                        a => string.IsNullOrEmpty(a.Target) || a.Target.ToLower() == Constants.PrintTypeRptPiece).OrderBy(a => a.Id), Models.Add);

                    // If no model has the default id, SelectedModel becomes null and IndexOf gives
                    // -1.
                    SelectedModel = (Models.FirstOrDefault(a => a.Id == AppSettings.DefaultPieceModelId));
                    SelectedIndex = Models.IndexOf(SelectedModel);

                    IsPrintDoc = true;
                    SortTypes.Clear();
                    SortTypes.AddAll(SortHelper.SortTypes);
                    // The saved id is matched against SortType.Id. When nothing matches,
                    // TypeSortSelectedIndex stays at the -1 set above.
                    var pieceTypeSortId = _prefService.GetInt(Constants.PrefsPrintSortType);
                    var pieceSortType = SortTypes.FirstOrDefault(a => a.Id == pieceTypeSortId);
                    if (pieceSortType != null)
                        TypeSortSelectedIndex = SortTypes.IndexOf(pieceSortType);

                    SortFields.Clear();
                    SortFields.AddAll(SortHelper.PrintPieceSortFields);
                    var pieceFieldSort = _prefService.GetString(Constants.PrefsPrintSortField);
                    var pieceField = SortFields.FirstOrDefault(a => a == pieceFieldSort);
                    if (pieceField != null)
                        FieldSelectedIndex = SortFields.IndexOf(pieceField);

                    // Returns early because SelectedIndex is already set, which skips the shared
                    // assignment after the switch.
                    return;

                // Uses the same sort types, the same piece sort fields and the same preference
                // keys as Doc.
                case Constants.EnumPrintContext.Chrg:
                    // charge les types de liste de chargement
                    ListExtensions.ForEach(_printReports.GetModels(
                        a => string.IsNullOrEmpty(a.Target) || a.Target.ToLower() == Constants.PrintTypeRptChrg).OrderBy(a => a.Id), Models.Add);
                    SelectedModel = (Models.FirstOrDefault(a => a.Id == AppSettings.DefaultChrgModelId));
                    SelectedIndex = Models.IndexOf(SelectedModel);

                    IsPrintDoc = true;
                    SortTypes.Clear();
                    SortTypes.AddAll(SortHelper.SortTypes);
                    var typeSortId = _prefService.GetInt(Constants.PrefsPrintSortType);
                    var sortType = SortTypes.FirstOrDefault(a => a.Id == typeSortId);
                    if (sortType != null)
                        TypeSortSelectedIndex = SortTypes.IndexOf(sortType);

                    SortFields.Clear();
                    SortFields.AddAll(SortHelper.PrintPieceSortFields);
                    var fieldSort = _prefService.GetString(Constants.PrefsPrintSortField);
                    var field = SortFields.FirstOrDefault(a => a == fieldSort);
                    if (field != null)
                        FieldSelectedIndex = SortFields.IndexOf(field);


                    return;

                // Etalage, BarCode and Transact only pick a default model. IsPrintDoc stays false,
                // so no sort choice is shown or returned.
                case Constants.EnumPrintContext.Etalage:
                    ListExtensions.ForEach(_printReports.GetModels(
                        a => string.IsNullOrEmpty(a.Target) || a.Target.ToLower() == Constants.PrintTypeRptEtalage).OrderBy(a => a.Id), Models.Add);
                    SelectedModel = (Models.FirstOrDefault(a => a.Id == AppSettings.DefaultEtalageModelId));

                    break;

                case Constants.EnumPrintContext.BarCode:
                    ListExtensions.ForEach(_printReports.GetModels(
                        a => string.IsNullOrEmpty(a.Target) || a.Target.ToLower() == Constants.PrintTypeRptCodeBarre).OrderBy(a => a.Id), Models.Add);
                    SelectedModel = (Models.FirstOrDefault(a => a.Id == AppSettings.DefaultCodeBarreModelId));

                    break;

                case Constants.EnumPrintContext.Transact:
                    ListExtensions.ForEach(_printReports.GetModels(
                        a => string.IsNullOrEmpty(a.Target) || a.Target.ToLower() == Constants.PrintTypeRptTransact).OrderBy(a => a.Id), Models.Add);
                    SelectedModel = (Models.FirstOrDefault(a => a.Id == AppSettings.DefaultTransactModelId));

                    break;
                // An unknown context leaves Models empty and does not touch SelectedModel or
                // SelectedIndex.
                default:
                    return;
            }

            // If the default model is second in Id order, SelectedIndex becomes 1; a null
            // SelectedModel gives -1.
            SelectedIndex = Models.IndexOf(SelectedModel);
        }




        /// <summary>
        /// The command is always enabled; ReturnPrintParams checks SelectedModel itself.
        /// </summary>
        private bool CanReturnPrintParams() => true;
    }
}
