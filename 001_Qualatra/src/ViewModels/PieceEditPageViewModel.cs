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
using Qualatra.Core.Enums;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Messaging;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Extensions;
using Qualatra.Helpers;
using Qualatra.Infrastructure.Extensions;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Messaging;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Validation;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        #region Fields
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
        private readonly Dictionary<int, double> _backupProductWeights = new Dictionary<int, double>();

        private readonly bool _useQteColisIfProduitGereParColis;
        private readonly bool _alwaysShowPieceDetailEditPage;
        private readonly bool _dispAdvSrch;
        private readonly bool _tiersDispAdvSrch;
        private readonly bool _searckByKw;
        private readonly bool _tiersSearckByKw;
        private readonly int _defaultModeId;

        private readonly int _addDebounce = 3;
        private ForSoldeInfos _situationInfos;
        private int _nbDetailsProcessed;
        private bool _pageInit;
        private ObservableCollection<Mode> _modes;
        private readonly List<string> _onlineCheckForPaths;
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
        private DelegateCommand<PieceDetail> _removeDetailCommand;
        private DelegateCommand _refreshCommand;
        #endregion

        #region Ctor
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

            _onlineCheckForPaths = new List<string>()
            {
                PagePaths.PieceSearchPage,
                PagePaths.PieceListPage,
                PagePaths.CaisseListPage,
                PagePaths.PieceSolListPage,
                PagePaths.BonLivraisonPage,
                PagePaths.EtatPesee,
            };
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
        /// Copies the chosen payment mode onto the piece. It only replaces a ModePaiement that is
        /// already set and has a different Id; a piece whose ModePaiement is null keeps it null.
        /// </summary>
        private void PieceEditPageViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool notifyModeChanged = e.PropertyName == nameof(SelectedMode);
            if (notifyModeChanged)
            {
                var selectedModeToUse = SelectedMode;
                if (selectedModeToUse != null) 
                {
                    if (CurrentEntity?.ModePaiement != null && CurrentEntity.ModePaiement.Id != SelectedMode.Id) 
                    {
                        CurrentEntity.ModePaiement = SelectedMode;
                    }
                }                
            }
        }



        /// <summary>
        /// Prepares CurrentEntity for editing and returns true once done. New pieces (id &lt;= 0)
        /// first get an Id from CreatePieceTemplate. Existing charge/discharge pieces linked to an
        /// order get their replaced details swapped in. _pageInit stays false until the very end,
        /// so handlers that test it ignore the changes made during setup.
        /// </summary>
        private async Task<bool> InitPieceAsync()
        {
            // Weights are rebuilt from the current details below, so stale entries from an earlier
            // load must go first; Dictionary.Add would throw on a repeated detail Id.
            this._backupProductWeights.Clear();
            _pageInit = false;
            if (id <= 0)
            {
                CurrentEntity.Id = await _pieceDataService.CreatePieceTemplate(CurrentEntity);

                // Init for a new Piece, so start recording whan a DetailsCollection changed.
                IChangeTrackableCollection<PieceDetail> detailChangeTracking =
                        CurrentEntity.Details.CastToIChangeTrackableCollection();
                // Replays changes already recorded on the tracked collection through the same
                // handlers used at run time, so a template built with details is counted like a
                // hand-entered one.
                detailChangeTracking.DeletedItems?.ForEach(OnDetailItemDeleted);
                detailChangeTracking.AddedItems?.ForEach(OnDetailItemAdded);
                Piece original = CurrentEntity.CastToIChangeTrackable().GetOriginal();
                detailChangeTracking.ChangedItems?.ForEach(p => CurrentEntity.OnDetailItemChanged(p, original));

            }
            else if (CurrentEntity.CmdId > 0)
            {
                // Details whose DeletedId is set are replaced by the details of the pieces with
                // those ids. The list is then re-sorted by Id and re-wrapped as a trackable
                // collection, so tracking starts from the merged list.
                if (CurrentEntity.IsChrgDechrg && CurrentEntity.CmdId > 0 &&
                    CurrentEntity.Details != null && CurrentEntity.Details.Any(p => p.DeletedId > 0))
                {
                    List<int> deletedIds = CurrentEntity.Details.Where(p => p.DeletedId > 0).Select(p => p.DeletedId.Value).ToList();
                    var result = await _pieceDataService.GetByIdsAsync(deletedIds, PieceExtraInfos.ForPieceList);

                    // A detail with a null DeletedId is always kept; only the ones whose DeletedId
                    // appears in deletedIds are dropped.
                    CurrentEntity.Details = CurrentEntity.Details
                        .Where(p => p.DeletedId == null || !deletedIds.Contains(p.DeletedId.Value))
                        .Concat(result.Details)
                        .OrderBy(p => p.Id)
                        .ToChangeTrackableCollection();
                }
            }
            if (CurrentEntity.Id > 0)
            {
                foreach (var detail in CurrentEntity.Details)
                {
                    detail.TiersId = CurrentEntity.TiersId;
                    // Keeps each detail's ToOrderFin keyed by detail Id. Two details sharing an Id
                    // would make Add throw.
                    this._backupProductWeights.Add(detail.Id, detail.ToOrderFin);
                    // ToOrderFinOld, ProduitSaved and UnitSaved record the loaded state, so later
                    // edits can be compared with what was stored.
                    detail.ToOrderFinOld = detail.ToOrderFin;
                    detail.ProduitSaved = detail.Produit != null;
                    detail.UnitSaved = detail.UnitMesure != null;
                }
                if (CurrentEntity is IChangeTrackable<Piece>)
                {// Sinon pas besoin avec 'CurrentEntity.Details = cache Details + current'.
                    Piece original = CurrentEntity.CastToIChangeTrackable().GetOriginal();
                    // Only done when the entity is change-tracked. Clearing the original's details
                    // makes every current detail count as a difference against it.
                    original.ClearDetails();
                    foreach (var detail in original.Details)
                    {
                        detail.TiersId = CurrentEntity.TiersId;
                    }
                }
            }
            else
            {
                IChangeTrackableCollection<PieceDetail> detailChangeTracking =
                        CurrentEntity.Details.CastToIChangeTrackableCollection();
                detailChangeTracking.DeletedItems?.ForEach(OnDetailItemDeleted);
                detailChangeTracking.AddedItems?.ForEach(OnDetailItemAdded);
                Piece original = CurrentEntity.CastToIChangeTrackable().GetOriginal();
                detailChangeTracking.ChangedItems?.ForEach(p => CurrentEntity.OnDetailItemChanged(p, original));
            }
            // mustSetPiece is false here, so the static data is loaded without being assigned back
            // onto the piece.
            CurrentEntity.InitStaticDataIfNeeded(mustSetPiece: false);

            Modes.Replace(CurrentEntity.Modes);
            // With no mode matching _defaultModeId, SelectedMode becomes null and the payment mode
            // handler leaves the piece unchanged.
            SelectedMode = Modes.FirstOrDefault(m => m.Id == _defaultModeId);

            Region = CurrentEntity.Region;

            _pageInit = true;
            return true;
        }

        private void OnTiersChanged(Tiers tier)
        {
            InitTiersarde(tier);
        }

        /// <summary>
        /// Doit être dans cette page, car static pour l'instant.
        /// </summary>
        private async void EnsureStaticsAreInitialized()
        {
            OperationResult operationResult = await _pieceDataService.EnsureStaticsAreInitialized(isForEdit: true);
            // On failure the piece is limited to the user's default type, that type's model, and
            // the user's region.
            if (!operationResult.Success) // HorsLigne => restreindre création au modèle et type manuel
            {
                CurrentEntity.Type = _userManagerService.User.GetDefaultType();
                CurrentEntity.Modele = CurrentEntity.Type.Modele;
                CurrentEntity.Region = _userManagerService.User.Region;
                SelectedModele = CurrentEntity.Modele;
                SelectedType = CurrentEntity.Type;
                SelectedRegionId = CurrentEntity.Region.Id;
                Region = CurrentEntity.Region;
            }
        }

        protected async void TakeOffDetail(object arg)
        {
            await NavigationService.NavigateAsync(PagePaths.PieceDetailEditPage, new NavigationParameters { { Constants.UsePvsParam, CurrentEntity.Type.UsePvs } });
        }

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

        private async void GoAsyncTo(NavigationParameters navigationParameters)
        {
            await this.NavigationService.NavigateAsync(PagePaths.PieceDetailEditPage, navigationParameters);
        }

        /// <summary>
        /// IsBusy guards against a second tap while a save is running. Every branch below has to
        /// reset it, or the screen stays locked.
        /// </summary>
        protected async void Validate()
        {
            if (IsBusy)
                return;            
            IsBusy = true;

            // The order matters: rule validation first, then the balance limit, then the model
            // warning, and the save only if something changed.
            ValidationResult valResult = await _validator.ValidateAndFakeRaiseEventsAsync(CurrentEntity);
            if (valResult.IsValid)
            {
                OperationResults opRes = CheckSoldeMax();
                if (opRes.Success)
                {
                    Modele piecesAttachableForModele= _userManagerService.User.OperateurInfo.ModelesPiecesAttachable.ToList().FirstOrDefault(m => m.Id == CurrentEntity.Modele.Id);
                    // The warning only informs the user and never stops the save.
                    if (piecesAttachableForModele != null && AppSettings.ShowWarningMessageModelAttachable && !IsSameSituationModule(CurrentEntity.Modele.Situation))
                    {
                        await _notifUserService.ShowWarningMessageDialogAsync(Constants.PieceNotAttachedWarning);
                    }

                    // With nothing modified the piece is left as is and only the busy flag is
                    // cleared.
                    if (CheckIsModified())
                    {// Sinon 'ReadOnly'
                        SetSyncPath();

                        Piece toSave = CurrentEntity.CastToIChangeTrackable().GetCurrent();

                        await SaveReducedCommandsAsync(toSave);

                        // SavePiece runs off the UI thread. IsBusy is cleared before the result
                        // messages are awaited, so the dialogs do not hold the lock.
                        OperationResults operationResults = await Task.Run(() => SavePiece());
                        IsBusy = false;
                        if (operationResults.Success)
                        {
                            await ShowMessageAsync("succès", string.Join(Environment.NewLine, operationResults.Messages));
                            // The daily figures are recomputed only after a successful save, for
                            // the piece's date.
                            await _situationService.DailyCalc(_userManagerService.User.OperateurInfo.Id, CurrentEntity.PDate);
                            await _notifUserService.ShowSnackBarMessageAsync("Opération validée avec succès.");
                        }
                        else
                        {
                            await _notifUserService.ShowErrorMessageDialogAsync("Validation d'une pièce", string.Join(Environment.NewLine, operationResults.Messages));
                        }
                    }
                    else
                    {
                        IsBusy = false;
                    }
                }
                else
                {
                    RaiseFailEvent(opRes.JoinMessages());
                    IsBusy = false;
                }
            }
            else
            {
                var opRes = new OperationResults();
                opRes.Success = false;
                opRes.AddMessage(valResult.ToString());
                RaiseFailEvent(opRes.GetMessagesAsString());
                IsBusy = false;
            }
        }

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
        /// Checks the customer's balance limit. Throws when the type tracks the balance but there
        /// is no customer with a positive Id. The first call sends full amounts, but only for a new
        /// piece; an existing piece sends zeros. Later calls send only the change against the
        /// original values. Example: Versement goes from 100 to 150 and Net stays at 500, so
        /// Versement = 50 and PieceNet = 0.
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

                _situationService.SituationCalc(CurrentEntity.Tiers.Id);
                if (_situationInfos == null)
                {
                    _situationInfos = new ForSoldeInfos()
                    {
                        TiersId = CurrentEntity.Tiers.Id,
                        IsEntree = CurrentEntity.Type.IsEntree,
                        TypeTiers = (Constants.TiersTypeEnum)(CurrentEntity.Tiers.Type),
                    };
                    if (CurrentEntity.Id <= 0)
                    {
                        _situationInfos.Versement = CurrentEntity.Versement;
                        _situationInfos.PieceNet = CurrentEntity.Net;
                    }
                }
                else
                {
                    decimal oldV = CurrentEntity.CastToIChangeTrackable().GetOriginalValue(p => p.Versement);
                    decimal versementIncrement = CurrentEntity.Versement - oldV;

                    decimal oldN = CurrentEntity.CastToIChangeTrackable().GetOriginalValue(p => p.Net);
                    decimal netIncrement = CurrentEntity.Net - oldN;

                    _situationInfos.Versement = versementIncrement;
                    _situationInfos.PieceNet = netIncrement;
                }
                // When both amounts are within Epsilon of zero, nothing changes the balance, so
                // the service check is skipped and the result counts as a success.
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
        /// A charge/discharge piece that is new or not yet approved never counts. Otherwise the
        /// result depends on stock management being enabled and on the type's IsStock flag.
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

        private async Task ShowStockWarning()
        {
            _notifUserService.NotifyUserAsync(Constants.StockManagementNotActivated, Constants.RequestStockManagementActivationForStockRelatedOperations, Constants.TitreStockManagementDisabled);
        }

        /// <summary>
        /// Rebuilds the weight map from pending additions only. DeletedItems removes from a map
        /// that was just cleared, so only AddedItems ends up filling it.
        /// </summary>
        private void SetModifiedDetails()
        {
            _backupProductWeights.Clear();
            IChangeTrackableCollection<PieceDetail> detailTracking = CurrentEntity.Details.CastToIChangeTrackableCollection();
            detailTracking.DeletedItems.ForEach(p => _backupProductWeights.Remove(p.Id));
            detailTracking.AddedItems.ForEach(p => _backupProductWeights.Add(p.Id, p.ToOrderFin));
            Piece original = CurrentEntity.CastToIChangeTrackable().GetOriginal();
            detailTracking.ChangedItems.ForEach(p => CurrentEntity.OnDetailItemChanged(p, original));
        }

        /// <summary>
        /// Runs on a worker thread. A failed Update or an Add that returns Id &lt;= 0 sets Success
        /// to false and leaves changes pending. On success AcceptChanges resets tracking, so the
        /// saved state becomes the new original.
        /// </summary>
        private OperationResults SavePiece()
        {
            OperationResults operationResults = new OperationResults();
            if (CurrentEntity.Id > 0)
            {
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
                CurrentEntity.Id = _pieceDataService.Add(toSave);
                if (CurrentEntity.Id > 0)
                {
                    // RAZ.
                    CurrentEntity.CastToIChangeTrackable().AcceptChanges();
                    operationResults.AddMessage(Constants.PieceAddedSuccessfully);

                    // Only a newly added piece linked to an order publishes BlCreatedEvent,
                    // carrying the order's Id.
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
        /// Changing the selected detail can change which commands may run, so they are
        /// re-evaluated.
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
            // The out variable id shadows the field id. The field is not assigned here; the local
            // value goes into the new Piece.
            newPiece = parameters.TryGetValue(nameof(Piece), out int id) ||
                        parameters.TryGetValue(Constants.ParamsPieceId, out id);

            _manualyEditMode = parameters.TryGetValue(Constants.ManualyEditModeParam, out bool manualyEditMode) && manualyEditMode;

            {
                // This block reads CurrentEntity before it is created further down, so its
                // Details[0] needs an existing entity that has at least one detail.
                if (parameters.TryGetValue(Constants.ParamsPieceValues, out Dictionary<string, string> prParams))
                {
                    CurrentEntity.Produit = prParams.ContainsKey(nameof(CurrentEntity.Produit)) ?
                        prParams[nameof(CurrentEntity.Produit)].DecodeFromUrl().Deserialize<Produit>() : CurrentEntity.Produit;

                    CurrentEntity.UnitMesure = prParams.ContainsKey(nameof(CurrentEntity.UnitMesure)) ?
                        prParams[nameof(CurrentEntity.UnitMesure)].DecodeFromUrl().Deserialize<UnitMesure>() : CurrentEntity.UnitMesure;
                }

                if (parameters.TryGetValue(Constants.ParamsPieceDetailValues, out prParams))
                {
                    CurrentEntity.Details[0].UnitMesure = prParams.ContainsKey(nameof(CurrentEntity.Details[0].UnitMesure)) ?
                        prParams[nameof(CurrentEntity.Details[0].UnitMesure)].DecodeFromUrl().Deserialize<UnitMesure>() : CurrentEntity.Details[0].UnitMesure;
                }
            }

            // Creates a new entity on every Initialize. Anything set on the previous CurrentEntity
            // above is replaced.
            CurrentEntity = new Piece
            {
                Id = id,
                Type = _userManagerService.User.GetDefaultType(),
                Region = _userManagerService.User.Region,
                PDate = DateTime.Now,
                CreatedAt = DateTime.Now,
                ModifiedAt = DateTime.Now,
                CreatedBy = _userManagerService.User.Name,
                ModifiedBy = _userManagerService.User.Name,
                Details = new List<PieceDetail>().ToChangeTrackableCollection()
            };

            InitGpsLocation(CurrentEntity);

            if (newPiece)
            {
                ((INotifyPropertyChanged)CurrentEntity.Details).PropertyChanged += Details_CollectionChanged;
                if (_alwaysShowPieceDetailEditPage)
                {
                    TakeOffDetail(default);
                }
            }
            // Both calls are fire-and-forget, so Initialize returns before the statics and modes
            // are loaded.
            EnsureStaticsAreInitialized();
            InitModeAsync();
        }
    }
}
