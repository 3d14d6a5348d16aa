/*
 * Edits a piece and its detail lines. Initialize reads the navigation parameters and either loads
 * a stored piece or builds a new one, after the payment modes are loaded. It then sets the title,
 * may stamp the device position and may open the detail page at once. Validate drives the save:
 * rule validation, stock availability, the configured seller and the balance limit. SavePiece then
 * runs on a worker thread; on success the stock deltas are applied, the tiers balance is
 * recomputed, EntitySavedEvent is published and Print is awaited. The piece is change-tracked, so
 * an unchanged piece is not saved and AcceptChanges resets tracking after each successful add or
 * update.
 */
using AutoMapper;
using ChangeTracking;
using FluentValidation;
using FluentValidation.Results;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Helpers;
using Qualatra.Infrastructure.Extensions;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        #region Fields
        /// <summary>
        /// Most services arrive through the dependency aggregate in the constructor; the others are
        /// injected directly.
        /// </summary>
        private readonly INotifUserService _notifUserService;
        private readonly IPieceDataService _pieceDataService;
        private readonly IProduitDataServiceEx _produitDataService;
        private readonly ITiersDataServiceEx _tiersDataService;
        private readonly ILocationService _locationService;
        private readonly IStockService _stockService;
        private readonly IValidator<Piece> _validator;
        private readonly ISituationService _situationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserManagerService _userManagerService;
        private readonly ILicenseManager _licenseManager;
        private readonly IMapper _mapper;
        private readonly IPermissionService _permissionService;

        FindeFrom _from;
        int id;
        Tiers _selectedTiers;
        int _selectedRegionId;
        PieceDetail _selectedDetail;
        Piece _currentEntity;
        string _searchTiersPlaceHolder;
        string _searchProduitPlaceHolder;
        Constants.SearchContext _searchContext;
        private string _keyword;
        private string _keywordTiers;

        /// <summary>
        /// These settings are copied once in the constructor, so later changes to AppSettings do
        /// not reach an existing instance; VendeurId, by contrast, is read live in Validate.
        /// </summary>
        private readonly bool _useQteColisIfProduitGereParColis;
        private readonly bool _alwaysShowPieceDetailEditPage;
        private readonly bool _dispAdvSrch;
        private readonly bool _tiersDispAdvSrch;
        private readonly bool _searckByKw;
        private readonly bool _tiersSearckByKw;
        private readonly int _defaultModeId;

        private readonly int _addDebounce = 3;
        /// <summary>
        /// Built on the first CheckSoldeMax call that tracks the balance; later calls overwrite
        /// only Versement and PieceNet with the change since the tracked original values.
        /// </summary>
        private ForSoldeInfos _situationInfos;
        private int _nbDetailsProcessed;
        private bool _pageInit;
        private ObservableCollection<Mode> _modes;
        private bool _manualyEditMode;
        private Mode _selectedMode;
        private int _selectedIndex;

        private DelegateCommand _validateCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _searchProduitCommand;
        private DelegateCommand _searchTiersCommand;
        private DelegateCommand<object> _detailEditCommand;
        private DelegateCommand _addDetailCommand;
        private DelegateCommand<object> _takeOffDetailCommand;
        private DelegateCommand _scanCommand;
        private DelegateCommand _clearTiersCommand;
        private DelegateCommand _clearProduitCommand;
        private DelegateCommand _showSituationCommand;
        private DelegateCommand<object> _deleteDetailCommand;
        private PieceDetail _lastAddedDetail;
        private PieceDetail _editedDetail;
        private DelegateCommand<object> _removeDetailCommand;
        private DelegateCommand<PieceDetail> _qteChangedCommand;
        private DelegateCommand _refreshCommand;
        // Fields that the class's other files use.
        private int _pieceTypeId;
        private readonly List<string> _totalsPropertyNames = new List<string> { nameof(Piece.TotalHt), nameof(Piece.TotalTtc), nameof(Piece.Net) };
        private bool _keywordFromScan;
        private int _qteOptionProductId;
        /// <summary>
        /// Set in Initialize from the license manager's IsLicValid result, before the piece is
        /// loaded.
        /// </summary>
        private bool ph;
        private readonly int wm = Constants.MaxDetInv;
        private DelegateCommand _barcodeTiersSearchCommand, _clearDetailsCommand, _quickAddProduitCommand, _quickSelectTiersCommand, _autoFillCommand, _showVersementCommand;
        private DelegateCommand<object> _setQteCommand;
        private DelegateCommand<PieceDetail> _showPriceListCommand;
        /// <summary>
        /// Stock delta per ProduitId, rebuilt by PrepareStockChanges before a save that moves stock
        /// and handed to the stock service only after that save succeeds.
        /// </summary>
        private readonly Dictionary<int, double> _stockChanges = new Dictionary<int, double>();
        #endregion

        #region Ctor
        /// <summary>
        /// Caches the settings and subscribes to its own PropertyChanged so that a mode chosen in
        /// the view is copied onto the piece. Each placeholder shows the search verb when keyword
        /// search is on, otherwise search by code.
        /// </summary>
        public PieceEditPageViewModel(
            IDependencyAg dependencyAg,
            IPieceDataService pieceDataService,
            IProduitDataServiceEx produitDataServiceEx,
            ITiersDataServiceEx tiersDataService,
            ILocationService locationService,
            IValidator<Piece> validator,
            IMapper mapper,
            ISituationService situationService,
            IStockService stockService
            ) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _pieceDataService = pieceDataService;
            _produitDataService = produitDataServiceEx;
            _tiersDataService = tiersDataService;
            _notifUserService = dependencyAg.NotifUserService;
            _locationService = locationService;
            _situationService = situationService;
            _eventAggregator = dependencyAg.EventAggregator;
            _userManagerService = dependencyAg.UserManager;
            _licenseManager = dependencyAg.LicenseManager;
            _stockService = stockService;
            _mapper = mapper;
            _permissionService = dependencyAg.PermissionService;
            _validator = validator;

            // Starts empty; Initialize fills it through LoadModes.
            Modes = new ObservableCollection<Mode>();

            PropertyChanged += PieceEditPageViewModel_PropertyChanged;

            _useQteColisIfProduitGereParColis = AppSettings.UseQteColisIfProduitGereParColis;
            _alwaysShowPieceDetailEditPage = AppSettings.AlwaysShowPieceDetailEditPage;
            _defaultModeId = AppSettings.DefaultModeId;

            _dispAdvSrch = AppSettings.DispAdvSrch;
            _tiersDispAdvSrch = AppSettings.TiersDispAdvSrch;
            _searckByKw = AppSettings.SearckByKw;
            _tiersSearckByKw = AppSettings.TiersSearckByKw;

            SearchProduitPlaceHolder = _searckByKw ? Constants.TitleSearchVerb : Constants.SearchByCode;
            SearchTiersPlaceHolder = _tiersSearckByKw ? Constants.TitleSearchVerb : Constants.SearchByCode;

            SelectedIndex = -1;
        }

        /// <summary>
        /// Copies the chosen payment mode onto the piece when its ModePaiement is null or has a
        /// different Id.
        /// </summary>
        private void PieceEditPageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool notifyModeChanged = e.PropertyName == nameof(SelectedMode);
            if (notifyModeChanged)
            {
                var selectedModeToUse = SelectedMode;
                if (selectedModeToUse != null) 
                {
                    // Example: a piece whose ModePaiement is null gives null from ?., which
                    // differs from any Id, so the mode is assigned; a piece already holding a mode
                    // with the same Id is left as it is.
                    if (CurrentEntity != null && CurrentEntity.ModePaiement?.Id != SelectedMode.Id) 
                    {
                        CurrentEntity.ModePaiement = SelectedMode;
                    }
                }                
            }
        }



        private void OnTiersChanged(Tiers tier)
        {
            GetTiersFromBdd(tier);
        }

        /// <summary>
        /// Doit être dans cette page, car static pour l'instant.
        /// </summary>
        private void EnsureStaticsAreInitialized()
        {
            AuxHelpers.InitAux(_pieceDataService);
        }

        /// <summary>
        /// The argument is ignored: the detail page opens with no line, only with the type's UsePvs
        /// flag. Initialize calls this for a new piece when AlwaysShowPieceDetailEditPage is set.
        /// </summary>
        protected async void TakeOffDetail(object arg)
        {
            await NavigationService.NavigateAsync(Pages.PieceDetailEditPage, new NavigationParameters { { Constants.UsePvsParam, CurrentEntity.Type.UsePvs } });
        }

        /// <summary>
        /// A PieceDetail argument takes precedence, then SelectedDetail; with neither, the page
        /// opens with only UsePvs, as TakeOffDetail does.
        /// </summary>
        private void DetailEdit(object arg)
        {
            Prism.Navigation.NavigationParameters navigationParameters = new Prism.Navigation.NavigationParameters { { Constants.UsePvsParam, CurrentEntity.Type.UsePvs } };
            if (arg is PieceDetail detail)
            {
                navigationParameters.Add(Constants.EntityDataParam, detail);
            }
            else if (SelectedDetail != null)
            {
                navigationParameters.Add(Constants.EntityDataParam, SelectedDetail);
            }
            GoAsyncTo(navigationParameters);
        }

        /// <summary>
        /// Lets the synchronous DetailEdit start navigation without waiting for it.
        /// </summary>
        private async void GoAsyncTo(NavigationParameters navigationParameters)
        {
            await this.NavigationService.NavigateAsync(Pages.PieceDetailEditPage, navigationParameters);
        }

        protected async void Validate()
        {
            // Guards against a second tap while a save runs; each branch below that returns
            // normally sets it back to false.
            if (IsBusy)
                return;            
            IsBusy = true;

            // The order matters: rule validation first, then the stock availability (checked only
            // when the save moves stock), then the seller, then the balance limit, and the save only
            // if something changed.
            ValidationResult valResult = await _validator.ValidateAsync(CurrentEntity);
            if (valResult.IsValid)
            {
                // CheckAvailability shows the shortages itself.
                if (InvalidStockAvailability() && !CheckAvailability())
                {
                    IsBusy = false;
                    return;
                }
                // Zero or negative means no seller is configured, and the piece is not saved.
                if (AppSettings.VendeurId <= 0)
                {
                    await _notifUserService.DisplayDialogAsync(Constants.Validation, Constants.VendeurNotSpecified);
                    IsBusy = false;
                    return;
                }
                // The seller is copied onto the entity only after it is known to be positive.
                CurrentEntity.VendeurId = AppSettings.VendeurId;
                OperationResults opRes = CheckSoldeMax();
                if (opRes.Success)
                {
                    // An unchanged piece shows no message; IsBusy is simply cleared in the else
                    // branch.
                    if (CurrentEntity.CastToIChangeTrackable().IsChanged)
                    {// Sinon 'ReadOnly'
                        CurrentEntity.ExtraCalc();
                        // Evaluated before SavePiece, whose AcceptChanges clears the tracked line
                        // changes that PrepareStockChanges reads, and which gives a new piece its
                        // Id, an input of InvalidStockAvailability.
                        bool updateStock = InvalidStockAvailability();
                        if (updateStock)
                            PrepareStockChanges();

                        // The synchronous data-service calls run on a thread-pool thread; the
                        // dialogs after the await run back on the calling context.
                        OperationResults operationResults = await Task.Run(() => SavePiece());
                        IsBusy = false;
                        if (operationResults.Success)
                        {
                            // A failed save leaves stock untouched; the next attempt rebuilds
                            // _stockChanges from scratch.
                            if (updateStock && _stockChanges.Any())
                                _stockService.UpdateStock(_stockChanges);
                            await _notifUserService.DisplayDialogAsync("succès", operationResults.GetAllMessagesFormatted());
                            // The customer's balance is recomputed only after a successful save.
                            CalcSituation();
                            _eventAggregator.GetEvent<EntitySavedEvent>().Publish(SavedEntityName);
                            _notifUserService.DisplayToast(Constants.Validation, "Opération validée avec succès.", Constants.NotifType.NtSuccess);
                            await Print(null);
                        }
                        else
                        {
                            await _notifUserService.DisplayDialogAsync("Validation d'une pièce", operationResults.GetAllMessagesFormatted());
                        }
                    }
                    else
                    {
                        IsBusy = false;
                    }
                }
                else
                {
                    await _notifUserService.DisplayDialogAsync(Constants.Validation, opRes.GetAllMessagesFormatted());
                    IsBusy = false;
                }
            }
            else
            {
                // The validator's text is wrapped in an OperationResults so it goes through the
                // same formatted dialog as the other failures.
                var opRes = new OperationResults();
                opRes.Success = false;
                opRes.AddMessage(valResult.ToString());
                await _notifUserService.DisplayDialogAsync(Constants.Validation, opRes.GetAllMessagesFormatted());
                IsBusy = false;
            }
        }

        /// <summary>
        /// Does nothing for types that do not track the tiers balance; for those that do, a missing
        /// tiers or one with Id &lt;= 0 throws.
        /// </summary>
        private void CalcSituation()
        {
            if (!CurrentEntity.Type.IsCalcSoldeTiers)
            {
                return;
            }
            if (CurrentEntity.Tiers == null || CurrentEntity.Tiers.Id <= 0)
            {
                throw new ArgumentNullException();
            }
            _situationService.SituationCalc(CurrentEntity.Tiers.Id);
        }

        /// <summary>
        /// Returns an empty successful result when the type does not track the balance or nothing
        /// affecting it changed; otherwise returns the situation service's failure, and a success
        /// from it is replaced by the empty result.
        /// </summary>
        private OperationResults CheckSoldeMax()
        {
            var results = new OperationResults();
            if (CurrentEntity.Type.IsCalcSoldeTiers)
            {
                if (CurrentEntity.Tiers == null || CurrentEntity.Tiers.Id <= 0)
                {
                    throw new ArgumentNullException();
                }

                // The tiers situation is recomputed before the limit check, so the check works on
                // current figures.
                _situationService.SituationCalc(CurrentEntity.Tiers.Id);
                if (_situationInfos == null)
                {
                    _situationInfos = new ForSoldeInfos()
                    {
                        TiersId = CurrentEntity.Tiers.Id,
                        IsEntree = CurrentEntity.Type.IsEntree,
                        TypeTiers = (Constants.TiersTypeEnum)(CurrentEntity.Tiers.Type),
                    };
                    // For a new piece the whole payment and net count; for a stored piece
                    // Versement and PieceNet are not set on the first call.
                    if (CurrentEntity.Id <= 0)
                    {
                        _situationInfos.Versement = CurrentEntity.Versement;
                        _situationInfos.PieceNet = CurrentEntity.Net;
                    }
                }
                else
                {
                    // Example: original Versement 100, current 150, Net unchanged gives Versement
                    // 50 and PieceNet 0, so only the extra 50 is checked. After a successful save
                    // AcceptChanges moves the originals forward, so the next save counts only
                    // changes made since.
                    decimal oldV = CurrentEntity.CastToIChangeTrackable().GetOriginalValue(p => p.Versement);
                    decimal versementIncrement = CurrentEntity.Versement - oldV;

                    decimal oldN = CurrentEntity.CastToIChangeTrackable().GetOriginalValue(p => p.Net);
                    decimal netIncrement = CurrentEntity.Net - oldN;

                    _situationInfos.Versement = versementIncrement;
                    _situationInfos.PieceNet = netIncrement;
                }
                // Both increments within Epsilon means the balance is unaffected, and the service
                // is not asked.
                if (Math.Abs(_situationInfos.Versement) <= Constants.Epsilon &&
                    Math.Abs(_situationInfos.PieceNet) <= Constants.Epsilon)
                {// Si on ne modifie pas le net d'une pièce existante.
                    return results;
                }

                OperationResults operationResults = _situationService.CheckSoldeMax(_situationInfos);
                if (!operationResults.Success)
                {
                    return operationResults;
                }
            }
            return results;
        }

        /// <summary>
        /// True means the save should move stock: stock management is enabled and the type is a
        /// stock type. An IsChrgDechrg piece also needs to be stored (Id &gt; 0) and approved; a
        /// new or unapproved one never moves stock.
        /// </summary>
        private bool InvalidStockAvailability()
        {
            if (CurrentEntity.IsChrgDechrg && (CurrentEntity.Id <= 0 || !CurrentEntity.IsApproved))
            {
                return false;
            }
            if (AppSettings.IsStockManagementEnabled)
            {
                return CurrentEntity.Type.IsStock;
            }

            return false;
        }

        /// <summary>
        /// A sent piece is read-only.
        /// </summary>
        private bool IsEditable() => CurrentEntity != null && !CurrentEntity.IsSent;

        /// <summary>
        /// An Id above zero means the piece is stored and is updated; otherwise Add returns the new
        /// Id, and a non-positive one counts as failure. AcceptChanges runs only after success, so
        /// a failed save keeps its changes tracked for the next attempt.
        /// </summary>
        private OperationResults SavePiece()
        {
            OperationResults operationResults = new OperationResults();
            if (CurrentEntity.Id > 0)
            {
                // The data service receives GetCurrent's value rather than the tracked proxy.
                Piece toSave = CurrentEntity.CastToIChangeTrackable().GetCurrent();
                if (_pieceDataService.Update(toSave))
                {
                    // RAZ.
                    CurrentEntity.CastToIChangeTrackable().AcceptChanges();
                    operationResults.AddMessage(Constants.PieceModifiedSuccessfully);
                }
                else
                {
                    operationResults.Success = false;
                    operationResults.AddMessage(Constants.PbUpdatePiece);
                }
            }
            else
            {
                Piece toSave = CurrentEntity.CastToIChangeTrackable().GetCurrent();
                // On failure CurrentEntity.Id keeps Add's non-positive return, so a retry takes
                // the add branch again.
                CurrentEntity.Id = _pieceDataService.Add(toSave);
                if (CurrentEntity.Id > 0)
                {
                    // RAZ.
                    CurrentEntity.CastToIChangeTrackable().AcceptChanges();
                    operationResults.AddMessage(Constants.PieceAddedSuccessfully);

                    // A new piece linked to an order (CmdId > 0) publishes that order id through
                    // BlCreatedEvent.
                    if (CurrentEntity.CmdId > 0)
                    {
                        _eventAggregator.GetEvent<BlCreatedEvent>().Publish(CurrentEntity.CmdId);
                    }
                }
                else
                {
                    operationResults.Success = false;
                    operationResults.AddMessage(Constants.PbAddPiece);
                }
            }
            return operationResults;
        }
        #endregion

        #region Properties
        /// <summary>
        /// InvalidateCommands runs on every set, even when SetProperty finds the value unchanged.
        /// </summary>
        public PieceDetail SelectedDetail
        {
            get => _selectedDetail;
            set
            {
                SetProperty(ref _selectedDetail, value);
                InvalidateCommands();
            }
        }

        public Piece CurrentEntity
        {
            get => _currentEntity;
            set => SetProperty(ref _currentEntity, value);
        }

        public string SearchTiersPlaceHolder
        {
            get => _searchTiersPlaceHolder;
            set => SetProperty(ref _searchTiersPlaceHolder, value);
        }

        public string SearchProduitPlaceHolder
        {
            get => _searchProduitPlaceHolder;
            set => SetProperty(ref _searchProduitPlaceHolder, value);
        }
        

        public string Keyword
        {
            get => _keyword;
            set => SetProperty(ref _keyword, value);
        }

        public string KeywordTiers
        {
            get => _keywordTiers;
            set => SetProperty(ref _keywordTiers, value);
        }
        #endregion

        protected override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            bool newPiece;
            // An IdParam opens the stored piece; without one LoadParam builds a new piece from the
            // other parameters.
            newPiece = !parameters.TryGetValue(Constants.IdParam, out int id);
            // The license check completes before any loading starts.
            ph = await _licenseManager.IsLicValid();

            // Statics and modes are loaded first: the builders take the payment mode from Modes.
            EnsureStaticsAreInitialized();
            LoadModes();
            if (newPiece)
                LoadParam(parameters);
            else
                LoadPiece(id);
            // Either loader can leave CurrentEntity null; then no title is set, no position is
            // taken and no detail page opens.
            if (CurrentEntity == null)
                return;
            SetTitle();

            // InitGpsLocation is async void, so Initialize carries on without waiting; the
            // coordinates reach the piece whenever the location service answers.
            InitGpsLocation(CurrentEntity);

            if (newPiece && _alwaysShowPieceDetailEditPage)
            {
                TakeOffDetail(default);
            }
        }

        /// <summary>
        /// Stamps the piece with the device position when the settings ask for it for this kind
        /// of piece; no position leaves it unstamped.
        /// </summary>
        private async void InitGpsLocation(Piece piece)
        {
            // Type.IsStock chooses which of the two location settings applies.
            if (!(piece.Type.IsStock ? AppSettings.PieceStockSaveCurrentLocation : AppSettings.PieceNonStockSaveCurrentLocation))
                return;
            var position = await _locationService.GetCurrentLocation();
            // Only a Position payload is used; any other Data, null included, leaves Latitude and
            // Longitude as they were.
            if (position.Data is Plugin.Geolocator.Abstractions.Position location)
            {
                // The invariant culture keeps '.' as the decimal separator whatever the device
                // culture.
                piece.Latitude = location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                piece.Longitude = location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Fills _stockChanges from the tracked lines: new lines, removed lines (their whole
        /// quantity reversed) and the quantity change of edited lines.
        /// </summary>
        private void PrepareStockChanges()
        {
            // Cleared first so deltas from an earlier failed attempt do not add up with this one.
            _stockChanges.Clear();
            var details = CurrentEntity.Details.CastToIChangeTrackableCollection();
            details.AddedItems.ForEach(AddLineStockChange);
            // Removed lines reverse their whole quantity, summed per product. Example: removing a
            // line of 5 units of product 7 adds 5 to product 7 for an IsSortie type and subtracts
            // 5 for an IsEntree type.
            foreach (var detail in details.DeletedItems)
                _stockChanges[detail.ProduitId] = _stockChanges.GetValueOrDefault(detail.ProduitId)
                    + (CurrentEntity.Type.IsSortie ? detail.Qte : 0) - (CurrentEntity.Type.IsEntree ? detail.Qte : 0);
            // The original piece is read once and shared by every changed line.
            var original = CurrentEntity.CastToIChangeTrackable().GetOriginal();
            details.ChangedItems.ForEach(detail => AddChangedLineStockChange(detail, original));
        }
    }
}
