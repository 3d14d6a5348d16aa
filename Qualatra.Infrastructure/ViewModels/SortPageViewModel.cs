/*
 * Lets the user choose a sort field and a sort type for one calling list, then stores the choice
 * in preferences and hands it back. A SortParam arrives through the navigation parameters. Its
 * Context string decides which of the seven field lists is filled from SortHelper and which enable
 * flag turns on, so the view shows only that list. Initialize must run before any command, because
 * it sets _sortParam and fills the lists. The two select commands update the IsSelected flags and
 * _sortParam, and OkCommand writes both values to preferences under keys built from the context,
 * then navigates back with the SortParam.
 */
using System;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;


namespace Qualatra.Infrastructure.ViewModels
{
    /// <summary>
    /// Every switch here handles the same seven context strings. Any other context leaves every
    /// list empty and every flag false, and SelectFieldCommand then does nothing.
    /// </summary>
    public class SortPageViewModel : NavigationViewModel
    {
        private readonly IPrefsService _prefsService;
        /// <summary>
        /// There is one flag per list. After Initialize at most one flag is true, the one matching
        /// the context, so the view can show a single list.
        /// </summary>
        private bool _isProdSortEnabled;
        private bool _isTiersSortEnabled;
        private bool _isPieceSortEnabled;
        private bool _isVisiteSortEnabled;
        private bool _isTransactSortEnabled;
        private bool _isInvSortEnabled;
        private bool _isDetInvSortEnabled;
        /// <summary>
        /// Each collection holds the SortInfo entries for one entity type. Only the collection for
        /// the current context is filled.
        /// </summary>
        private ObservableRangeCollection<SortInfo<Produit>> _prodsSortInfos;
        private ObservableRangeCollection<SortInfo<Tiers>> _tiersSortInfos;
        private ObservableRangeCollection<SortInfo<Piece>> _pieceSortInfos;
        private ObservableRangeCollection<SortInfo<Visite>> _visiteSortInfos;
        private ObservableRangeCollection<SortInfo<Transact>> _transactSortInfos;
        private ObservableRangeCollection<SortInfo<Inventaire>> _inventaireSortInfos;
        private ObservableRangeCollection<SortInfo<InventaireDetail>> _inventaireDetailSortInfos;
        private ObservableRangeCollection<SortType> _sortTypes;
        /// <summary>
        /// Every method below reads this field. It is assigned only in Initialize, and the select
        /// commands change its SortFieldId and SorttypeId before OkCommand sends it back.
        /// </summary>
        private SortParam _sortParam;

        private DelegateCommand _okCommand;
        private DelegateCommand<object> _selectFieldCommand;
        private DelegateCommand<object> _selectSortCommand;

        #region Public Properties
        public bool IsProdSortEnabled
        {
            get { return _isProdSortEnabled; }
            set { SetProperty(ref _isProdSortEnabled, value); }
        }

        public bool IsTiersSortEnabled
        {
            get { return _isTiersSortEnabled; }
            set { SetProperty(ref _isTiersSortEnabled, value); }
        }

        public bool IsPieceSortEnabled
        {
            get { return _isPieceSortEnabled; }
            set { SetProperty(ref _isPieceSortEnabled, value); }
        }

        public bool IsVisiteSortEnabled
        {
            get { return _isVisiteSortEnabled; }
            set { SetProperty(ref _isVisiteSortEnabled, value); }
        }

        public bool IsTransactSortEnabled
        {
            get { return _isTransactSortEnabled; }
            set { SetProperty(ref _isTransactSortEnabled, value); }
        }

        public bool IsInvSortEnabled
        {
            get { return _isInvSortEnabled; }
            set { SetProperty(ref _isInvSortEnabled, value); }
        }

        public bool IsDetInvSortEnabled
        {
            get { return _isDetInvSortEnabled; }
            set { SetProperty(ref _isDetInvSortEnabled, value); }
        }

        /// <summary>
        /// The collection is created on first read and is never replaced. The code only clears and
        /// refills it, so a view bound to this property keeps the same instance.
        /// </summary>
        public ObservableRangeCollection<SortInfo<Produit>> ProdsSortInfos => _prodsSortInfos ?? (_prodsSortInfos = new ObservableRangeCollection<SortInfo<Produit>>());
        public ObservableRangeCollection<SortInfo<Tiers>> TiersSortInfos => _tiersSortInfos ?? (_tiersSortInfos = new ObservableRangeCollection<SortInfo<Tiers>>());
        public ObservableRangeCollection<SortInfo<Piece>> PieceSortInfos => _pieceSortInfos ?? (_pieceSortInfos = new ObservableRangeCollection<SortInfo<Piece>>());
        public ObservableRangeCollection<SortInfo<Visite>> VisiteSortInfos => _visiteSortInfos ?? (_visiteSortInfos = new ObservableRangeCollection<SortInfo<Visite>>());
        public ObservableRangeCollection<SortInfo<Transact>> TransactSortInfos => _transactSortInfos ?? (_transactSortInfos = new ObservableRangeCollection<SortInfo<Transact>>());
        public ObservableRangeCollection<SortInfo<Inventaire>> InventaireSortInfos => _inventaireSortInfos ?? (_inventaireSortInfos = new ObservableRangeCollection<SortInfo<Inventaire>>());
        public ObservableRangeCollection<SortInfo<InventaireDetail>> InventaireDetailSortInfos => _inventaireDetailSortInfos ?? (_inventaireDetailSortInfos = new ObservableRangeCollection<SortInfo<InventaireDetail>>());
        /// <summary>
        /// Unlike the field lists, this one is filled from SortHelper.SortTypes whatever the
        /// context is.
        /// </summary>
        public ObservableRangeCollection<SortType> SortTypes => _sortTypes ?? (_sortTypes = new ObservableRangeCollection<SortType>());

        #endregion

        #region Constructors
        /// <summary>
        /// Only the title is set here. No list is filled until Initialize runs.
        /// </summary>
        public SortPageViewModel(INavigationService navigationService,
                                 IAppSettings appSettings,
                                 IPrefsService prefsService) : base(navigationService, appSettings)
        {
            _prefsService = prefsService;
            Title = Constants.SortTitle;
        }

        /// <summary>
        /// The order matters. Flags are reset, the SortParam is read, the field list is built and
        /// its selection set, then the sort types are copied and their selection set. Both
        /// selection steps read _sortParam, so it must be assigned before them.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            SetDefaultSortParams();

            // Without this key _sortParam is not assigned here. The calls that follow read
            // _sortParam.Context, so the caller is expected to pass a SortParam.
            if (parameters.ContainsKey(Constants.SortParams))
                _sortParam = (SortParam)parameters[Constants.SortParams];

            EnableSortsAndFields();
            // This runs after the list is filled. It clears every IsSelected in that list and
            // selects the entry whose Id equals SortFieldId, so that Id match is the selection the
            // view ends up with.
            SetSelectedInfo();

            PopulateSortTypes();
            SetSelectedSortType();
        }

        /// <summary>
        /// Each case applies the same pattern to one entity list. When no entry's Id matches,
        /// FirstOrDefault returns null and the list is left with nothing selected.
        /// </summary>
        private void SetSelectedInfo()
        {
            switch (_sortParam.Context)
            {
                case "MaintenanceProduitVM":
                    ClearPreviouslySelectedProdSort();
                    var k = ProdsSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (k != null)
                        k.IsSelected = true;
                    break;
                case "MaintenanceTiersVM":
                    ClearPreviouslySelectedTiersSort();
                    var m = TiersSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (m != null)
                        m.IsSelected = true;
                    break;

                case "MaintenancePieceVM":
                    ClearPreviouslySelectedPieceSort();
                    var s = PieceSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (s != null)
                        s.IsSelected = true;
                    break;

                case "MaintenanceVisiteVM":
                    ClearPreviouslySelectedVisiteSort();
                    var v = VisiteSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (v != null)
                        v.IsSelected = true;
                    break;

                case "MaintenanceTransactVM":
                    ClearPreviouslySelectedTransactSort();
                    var t = TransactSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (t != null)
                        t.IsSelected = true;
                    break;

                case "MaintenanceInventaireVM":
                    ClearPreviouslySelectedInventaireSort();
                    var i = InventaireSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (i != null)
                        i.IsSelected = true;
                    break;

                case "MaintenanceInventaireDetailVM":
                    ClearPreviouslySelectedInventaireDetailSort();
                    var d = InventaireDetailSortInfos.FirstOrDefault(x => x.Id == _sortParam.SortFieldId);
                    if (d != null)
                        d.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// Each clear helper resets IsSelected across one whole list, so that only the newly chosen
        /// entry stays selected.
        /// </summary>
        private void ClearPreviouslySelectedInventaireDetailSort()
        {
            InventaireDetailSortInfos.ForEach(x => x.IsSelected = false);
        }

        private void ClearPreviouslySelectedVisiteSort()
        {
            VisiteSortInfos.ForEach(x => x.IsSelected = false);
        }

        /// <summary>
        /// All seven flags are reset so that a second Initialize on the same instance cannot leave
        /// an earlier context's list visible next to the new one.
        /// </summary>
        private void SetDefaultSortParams()
        {
            IsProdSortEnabled = false;
            IsTiersSortEnabled = false;
            IsPieceSortEnabled = false;
            IsVisiteSortEnabled = false;
            IsTransactSortEnabled = false;
            IsInvSortEnabled = false;
            IsDetInvSortEnabled = false;
        }

        /// <summary>
        /// This follows the same pattern as the field list: clear every flag, then select by
        /// SorttypeId. If no entry matches, no sort type is selected.
        /// </summary>
        private void SetSelectedSortType()
        {
            ClearPreviouslySelectedSortType();

            var s = SortTypes.FirstOrDefault(x => x.Id == _sortParam.SorttypeId);

            if (s != null)
                s.IsSelected = true;
        }

        /// <summary>
        /// Clearing first keeps repeated Initialize calls from adding duplicate entries.
        /// </summary>
        private void PopulateSortTypes()
        {
            SortTypes.Clear();

            SortHelper.SortTypes.ForEach(x =>
            {
                SortTypes.Add(x);
            });
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Only the list for the current context is built. All seven lists are cleared first so
        /// entries from a previous context do not linger.
        /// </summary>
        private void EnableSortsAndFields()
        {

            ProdsSortInfos.Clear();
            TiersSortInfos.Clear();
            PieceSortInfos.Clear();
            VisiteSortInfos.Clear();
            TransactSortInfos.Clear();
            InventaireSortInfos.Clear();
            InventaireDetailSortInfos.Clear();

            switch (_sortParam.Context)
            {
                case "MaintenanceProduitVM":
                    IsProdSortEnabled = true;
                    // The lookup returns the pair whose Key equals the context string. With no
                    // match, FirstOrDefault yields a default pair whose Value is null, and the ?.
                    // below then adds nothing.
                    var prods = SortHelper.ProdCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    prods.Value?.ForEach(x =>
                    {
                        // This comparison uses DisplayField, not Id. SetSelectedInfo later clears
                        // these flags and reselects by Id.
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        ProdsSortInfos.Add(x);
                    });
                    break;
                case "MaintenanceTiersVM":
                    IsTiersSortEnabled = true;
                    var tiers = SortHelper.TiersCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    tiers.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        TiersSortInfos.Add(x);
                    });
                    break;
                case "MaintenancePieceVM":
                    IsPieceSortEnabled = true;
                    var pieces = SortHelper.PiecesCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    pieces.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        PieceSortInfos.Add(x);
                    });
                    break;
                case "MaintenanceVisiteVM":
                    IsVisiteSortEnabled = true;
                    var visites = SortHelper.VisiteCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    visites.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        VisiteSortInfos.Add(x);
                    });
                    break;
                case "MaintenanceTransactVM":
                    IsTransactSortEnabled = true;
                    var transactinfos = SortHelper.TransactCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    transactinfos.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        TransactSortInfos.Add(x);
                    });
                    break;
                case "MaintenanceInventaireVM":
                    IsInvSortEnabled = true;
                    var invinfos = SortHelper.InventaireCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    invinfos.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        InventaireSortInfos.Add(x);
                    });
                    break;
                case "MaintenanceInventaireDetailVM":
                    IsDetInvSortEnabled = true;
                    var dtinvinfos = SortHelper.InventaireDetailCtxtSortInfos.FirstOrDefault(x => x.Key == _sortParam.Context);
                    dtinvinfos.Value?.ForEach(x =>
                    {
                        if (x.DisplayField == _sortParam.SortFieldId)
                            x.IsSelected = true;

                        InventaireDetailSortInfos.Add(x);
                    });
                    break;
            }
        }
        

        private void ClearPreviouslySelectedInventaireSort()
        {
            InventaireSortInfos.ForEach(x => x.IsSelected = false);
        }

        private void ClearPreviouslySelectedTransactSort()
        {
            TransactSortInfos.ForEach(x => x.IsSelected = false);
        }

        private void ClearPreviouslySelectedProdSort()
        {
            ProdsSortInfos.ForEach(x => x.IsSelected = false);
        }

        private void ClearPreviouslySelectedTiersSort()
        {
            TiersSortInfos.ForEach(x => x.IsSelected = false);
        }

        private void ClearPreviouslySelectedPieceSort()
        {
            PieceSortInfos.ForEach(x => x.IsSelected = false);
        }

        /// <summary>
        /// Sort types get the same treatment as the field lists, so only one sort type stays
        /// selected after a choice.
        /// </summary>
        private void ClearPreviouslySelectedSortType()
        {
            SortTypes.ForEach(x => x.IsSelected = false);
        }

        #endregion



        #region Public Commands

        #region Ok Command
        /// <summary>
        /// The command is created once, on first read. It saves the preferences first, then returns
        /// to the previous page with the SortParam under Constants.SortParams. GoBackAsync is
        /// started but not awaited, so the command returns before navigation finishes.
        /// </summary>
        public DelegateCommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(() =>
        {
            SaveSortParamsInPrefs();

            NavigationParameters parameters = new NavigationParameters
            {
                {Constants.SortParams, _sortParam}
            };

            NavigationService.GoBackAsync(parameters);
        }));

        /// <summary>
        /// Preference keys are the ones SortHelper.GetSortInfos reads back: the context followed by
        /// a suffix, so each list keeps its own saved sort.
        /// </summary>
        private void SaveSortParamsInPrefs()
        {
            // For example, with Context "MaintenanceTiersVM" the field key is that string followed
            // by Suffix_SortField, and the type key is that string followed by Suffix_Sort.
            var sortId = $"{_sortParam.Context}{ConstantsKey.Suffix_SortField}";
            var sortType = $"{_sortParam.Context}{ConstantsKey.Suffix_Sort}";
            // The sort type is stored as an int and the field as a string, matching the types of
            // SorttypeId and SortFieldId.
            _prefsService.SetInt(sortType, _sortParam.SorttypeId);
            _prefsService.SetString(sortId, _sortParam.SortFieldId);
        }

        #endregion

        #region SelectFieldCommand

        /// <summary>
        /// item is the tapped entry from the list bound to the current context.
        /// </summary>
        public DelegateCommand<object> SelectFieldCommand => _selectFieldCommand ?? (_selectFieldCommand = new DelegateCommand<object>(item =>
        {
            // A null item leaves both the selection and _sortParam unchanged.
            if (item == null)
                return;

            // Each case casts item to the SortInfo type of its context. An item of another
            // SortInfo type throws InvalidCastException.
            switch (_sortParam.Context)
            {
                case "MaintenanceProduitVM":
                    ClearPreviouslySelectedProdSort();
                    var produit = (SortInfo<Produit>)item;
                    produit.IsSelected = true;
                    // Only _sortParam changes here. Preferences are written only when OkCommand
                    // runs.
                    _sortParam.SortFieldId = produit.Id;
                    break;
                case "MaintenanceTiersVM":
                    ClearPreviouslySelectedTiersSort();
                    var tiers = (SortInfo<Tiers>)item;
                    tiers.IsSelected = true;
                    _sortParam.SortFieldId = tiers.Id;
                    break;
                case "MaintenancePieceVM":
                    ClearPreviouslySelectedPieceSort();
                    var piece = (SortInfo<Piece>)item;
                    piece.IsSelected = true;
                    _sortParam.SortFieldId = piece.Id;
                    break;
                case "MaintenanceVisiteVM":
                    ClearPreviouslySelectedVisiteSort();
                    var visite = (SortInfo<Visite>)item;
                    visite.IsSelected = true;
                    _sortParam.SortFieldId = visite.Id;
                    break;
                case "MaintenanceTransactVM":
                    ClearPreviouslySelectedTransactSort();
                    var transact = (SortInfo<Transact>)item;
                    transact.IsSelected = true;
                    _sortParam.SortFieldId = transact.Id;
                    break;
                case "MaintenanceInventaireVM":
                    ClearPreviouslySelectedInventaireSort();
                    var inv = (SortInfo<Inventaire>)item;
                    inv.IsSelected = true;
                    _sortParam.SortFieldId = inv.Id;
                    break;
                case "MaintenanceInventaireDetailVM":
                    ClearPreviouslySelectedInventaireDetailSort();
                    var dtInv = (SortInfo<InventaireDetail>)item;
                    dtInv.IsSelected = true;
                    _sortParam.SortFieldId = dtInv.Id;
                    break;
            }

        }));

        #endregion

        #region SelectSortCommand
        /// <summary>
        /// This follows the same flow as SelectFieldCommand, but for the single SortTypes list and
        /// regardless of context. item must be a SortType, or the cast throws.
        /// </summary>
        public DelegateCommand<object> SelectSortCommand => _selectSortCommand ?? (_selectSortCommand = new DelegateCommand<object>(item =>
        {
            if (item == null)
                return;

            ClearPreviouslySelectedSortType();
            var newSortType = (SortType)item;
            newSortType.IsSelected = true;
            // Like SortFieldId, this value reaches preferences only when OkCommand runs.
            _sortParam.SorttypeId = newSortType.Id;
        }));
        #endregion

        #endregion

    }
}
