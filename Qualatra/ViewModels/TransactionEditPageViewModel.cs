/*
 * Drives the page that creates or edits a receipt or payment (Transact) and its counterpart Tiers.
 * Initialize takes the transaction type and an optional tiers id from the navigation parameters,
 * fills the payment modes and sets the title. A tiers can be picked through the finder page, a
 * barcode scan or a quick search that tries codes and then keywords; a picked id or scanned
 * barcode handed back to the page arrives through CollectData. On save, OnBeforeValidate checks
 * the tiers permission, the tiers balance limit and the amount. __beforeSave builds
 * _forSoldeTransactInfos, which SituationValidated checks and __afterSave uses to recalculate the
 * tiers situation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ChangeTracking;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Infrastructure.Validations;

namespace Qualatra.ViewModels
{
    public partial class TransactionEditPageViewModel : BasicEntityEditPageViewModel<Transact>
    {
        /// <summary>
        /// Loads entities by id; here it is used to fetch the Tiers attached to the transaction.
        /// </summary>
        private readonly IDataService _dataService;
        private readonly ITiersDataServiceEx _tiersDataService;
        private readonly ILocationService _locationService;
        private readonly IPermissionService _permissionService;
        private readonly Core.Interfaces.ISituationService _situationService;
        private readonly IUserManagerService _userManager;
        /// <summary>
        /// Read once from AppSettings; when true, a quick search that finds no code match tries a
        /// keyword search, and the search placeholder says so.
        /// </summary>
        private readonly bool _tiersSearchByKw;

        /// <summary>
        /// When a keyword search matches several tiers, true opens the finder page and false only
        /// shows a toast.
        /// </summary>
        private readonly bool _tiersUseDispAdvSrch;
        /// <summary>
        /// Built by __beforeSave and read by SituationValidated and __afterSave; it stays null
        /// until __beforeSave first runs.
        /// </summary>
        private ForSoldeTransactInfos _forSoldeTransactInfos;
        
        /// <summary>
        /// Typed or scanned text; the finder command and the quick search both read it.
        /// </summary>
        private string _keywordTiers;
        public string KeywordTiers
        {
            get => _keywordTiers;
            set => SetProperty(ref _keywordTiers, value);
        }

        private string _searchPlaceHolder;
        public string SearchPlaceHolder
        {
            get => _searchPlaceHolder;
            set => SetProperty(ref _searchPlaceHolder, value);
        }

        private Mode _selectedMode;
        public Mode SelectedMode
        {
            get => _selectedMode;
            set
            {
                // ModeId is copied only when the selection actually changes and is not null, so
                // clearing the selection leaves the stored ModeId as it was.
                if (SetProperty(ref _selectedMode, value))
                {
                    if (value != null)
                    {
                        CurrentEntity.ModeId = value.Id;
                    }
                }
            }
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        #region [-Ctor-]
        /// <summary>
        /// Settings are read once here, so changing TiersSearckByKw or TiersDispAdvSrch later does
        /// not affect a page that is already built.
        /// </summary>
        public TransactionEditPageViewModel(IDependencyAg dependencyAg, TransactValidator validator,
            ITiersDataServiceEx tiersDataService, ILocationService locationService,
            Core.Interfaces.ISituationService situationService) : base(dependencyAg, validator)
        {
            _dataService = dependencyAg.DataService;
            _tiersDataService = tiersDataService;
            _locationService = locationService;
            _permissionService = dependencyAg.PermissionService;
            _situationService = situationService;
            _tiersSearchByKw = AppSettings.TiersSearckByKw;
            _tiersUseDispAdvSrch = AppSettings.TiersDispAdvSrch;
            _userManager = dependencyAg.UserManager;
            SearchPlaceHolder = _tiersSearchByKw ? Constants.TitleSearchVerb: Constants.SearchByCode;
        }

        /// <summary>
        /// Any type other than 1 or 2 throws, so the finder and quick search need
        /// CurrentEntity.Type set first; Initialize sets it for new transactions.
        /// </summary>
        private Constants.TiersTypeEnum GetTiersTypeEnum()
        {
            // A receipt (type 1, Enc) is from a client and a payment (type 2, Dec) to a supplier.
            // This drives which counterparts the finder and the quick search return.
            return CurrentEntity.Type switch
            {
                1 => Constants.TiersTypeEnum.Clis,
                2 => Constants.TiersTypeEnum.Frns,
                _ => throw new ArgumentOutOfRangeException(paramName: null, Constants.DataCannotBeNull)
            };
        }
        #endregion

        protected override void Initialize(INavigationParameters parameters)
        {
            // The base builds CurrentEntity (new or loaded by IdParam), which the checks below read.
            base.Initialize(parameters);
            // With null parameters the type setup is skipped, and CollectTitle then needs
            // CurrentEntity.Type to already be 1 or 2.
            if (parameters!=null)
            {
                // Only a new transaction takes its type and tiers from the parameters; a stored
                // one keeps its own values.
                if (CurrentEntity.Id <= 0)
                {
                    if (!parameters.ContainsKey(Constants.TransactTypeId))
                    {
                        throw new ArgumentNullException(paramName:null, Constants.DataCannotBeNull);
                    }

                    CurrentEntity.Type = (int)parameters[Constants.TransactTypeId];

                    // An explicit tiers id wins; otherwise a tiers already on the entity is
                    // replaced by what GetById returns for the same id.
                    if (parameters.ContainsKey(Constants.TiersIdParam))
                    {
                        InitTransactionTiers(id: (int)parameters[Constants.TiersIdParam]);
                    }
                    else if (CurrentEntity.Tiers!=null && CurrentEntity.Tiers.Id>0)
                    {
                        CurrentEntity.Tiers = _dataService.GetById<Tiers>(CurrentEntity.Tiers.Id);
                    }
                }
            }
            
            InitModesAndMode();
            CollectTitle();
        }

        /// <summary>
        /// Existing transactions with a mode keep it; others take the configured default mode, or
        /// the first mode when no default is set. If the default id is not in the list,
        /// FirstOrDefault yields null and the setter leaves ModeId unchanged. Modes.First throws on
        /// an empty list.
        /// </summary>
        private void InitModesAndMode()
        {
            // Clearing first keeps a repeated Initialize from appending the shared modes twice.
            Modes.Clear();

            Modes.AddAll(Core.Helpers.AuxHelpers.Modes);

            if (CurrentEntity.Id > 0 && CurrentEntity.ModeId > 0)
            {
                SelectedMode = Modes.FirstOrDefault(a => a.Id == CurrentEntity.ModeId);
            }
            else
            {
                SelectedMode = AppSettings.TransactDefaultModeId > 0
                    ? Modes.FirstOrDefault(a => a.Id == AppSettings.TransactDefaultModeId)
                    : Modes.First();
            }
        }

        private ObservableRangeCollection<Mode> _modes;

        /// <summary>
        /// Created on first access, so Modes is never null.
        /// </summary>
        public ObservableRangeCollection<Mode> Modes => _modes ??= new ObservableRangeCollection<Mode>();

        #region [-Utils-]
        /// <summary>
        /// Empty parameters do nothing; a selected entity id takes precedence over a barcode when
        /// both are present.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            if(!parameters.Any())
                return;
            
            if (parameters.ContainsKey(Constants.SelectedEntityIdParam))
            {
                int id = (int)parameters[Constants.SelectedEntityIdParam];
                InitTransactionTiers(id);
            }
            else if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                string barcode =(string) parameters[Constants.BarcodeParam];
                ReadBarCode(barcode);
            }
        }

        /// <summary>
        /// An id of zero or less leaves the current tiers alone. If GetById returns null, Tiers
        /// becomes null and the amount is not prefilled.
        /// </summary>
        private void InitTransactionTiers(int id)
        {
            if (id <= 0) return;

            CurrentEntity.Tiers = _dataService.GetById<Tiers>(id);

            if (CurrentEntity.Tiers!=null && AppSettings.InitTransactMantantWithSolde)
            {
                SetMantantWithSolde();
            }
        }

        /// <summary>
        /// Declared async void, so InitTransactionTiers returns before any confirm dialog is
        /// answered. The amount is a supplier's negative balance turned positive, a client's
        /// positive balance, or 0.1 otherwise. Example: a supplier with Solde -250 gives 250; a
        /// client with Solde -40 gives 0.1.
        /// </summary>
        private async void SetMantantWithSolde()
        {
            decimal solde = 0.1m;
            if (CurrentEntity.Tiers.Type == (int)Constants.TiersTypeEnum.Frns && CurrentEntity.Tiers.Solde < 0)
            {
                solde = -1 * CurrentEntity.Tiers.Solde;
            }
            else if (CurrentEntity.Tiers.Type == (int)Constants.TiersTypeEnum.Clis && CurrentEntity.Tiers.Solde > 0)
            {
                solde = CurrentEntity.Tiers.Solde;
            }

            // An amount still at or below Epsilon is overwritten silently; an amount already
            // entered is replaced only when the user confirms.
            if (CurrentEntity.Montant <= Constants.Epsilon){
                CurrentEntity.Montant = solde;
                return;
            }

            if (await NotifUserService.DisplayConfirmDialogAsync(
                title: Constants.TitleTransact,
                message: Constants.UpdateMontantWithSolde))
            {
                CurrentEntity.Montant = solde;
            }
        }

        /// <summary>
        /// A barcode that fails HasValue(1) is ignored; otherwise it becomes the keyword and the
        /// quick search runs, so a scan acts like typing the code.
        /// </summary>
        private void ReadBarCode(string barCode)
        {
            if (!barCode.HasValue(1)) return;

            KeywordTiers = barCode;
            
            TiersSearchRequest();
        }
        #endregion
        
        /// <summary>
        /// A sent transaction always gets the info title; otherwise Id decides between modify and
        /// add. Types other than 1 or 2 throw.
        /// </summary>
        private void CollectTitle()
        {
            var transactTypeTitle = CurrentEntity.Type switch
            {
                1 => Constants.TitleEnc,
                2 => Constants.TitleDec,
                _ => throw new ArgumentNullException()
            };
            if (CurrentEntity.IsSent)
            {
                Title = Constants.InfosTitle + " " + transactTypeTitle;
            }
            else
            {
                Title = CurrentEntity.Id > 0
                    ? Constants.TitleModify + " " + transactTypeTitle
                    : Constants.TitleAdd + " " + transactTypeTitle;
            }
        }

        #region Commands

        private DelegateCommand _openTiersFinderCommand;

        public DelegateCommand OpenTiersFinderCommand =>
            _openTiersFinderCommand ??= new DelegateCommand(OpenTiersCommand, CheckTiersCommand);

        /// <summary>
        /// Always true, so the finder command is never disabled.
        /// </summary>
        private bool CheckTiersCommand()
        {
            return true;
        }

        /// <summary>
        /// The finder gets the tiers kind for this transaction type and IsTiersSpecialParam set to
        /// false, plus the keyword when one is present.
        /// </summary>
        private async void OpenTiersCommand()
        {
            NavigationParameters parameters = new NavigationParameters
            {
                {Constants.TiersTypeId, GetTiersTypeEnum()},
                {Constants.IsTiersSpecialParam, false}
            };

            if (KeywordTiers.HasValue(1))
            {
                parameters.Add(Constants.FinderKeywordParam, KeywordTiers);
            }

            await NavigationService.NavigateAsync(Pages.TiersFinderPage, parameters, useModalNavigation:false, animated:UseAnimation);
        }

        private DelegateCommand _barcodeTiersSearchCommand;
        public DelegateCommand BarcodeTiersSearchCommand =>
            _barcodeTiersSearchCommand ??= new DelegateCommand(BarcodeTiersSearch);

        /// <summary>
        /// The scan page opens only when the camera status is Granted; any other status does
        /// nothing and shows no message.
        /// </summary>
        private async void BarcodeTiersSearch()
        {
            var permission = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);

            if (permission == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await NavigationService.NavigateAsync(Pages.PopScanPage, useModalNavigation:false, animated:UseAnimation);
            }
        }
        
        private DelegateCommand _quickSelectTiersCommand;
        public DelegateCommand QuickSelectTiersCommand => _quickSelectTiersCommand ??= new DelegateCommand(TiersSearchRequest);

        /// <summary>
        /// Tries an exact code search first. One match sets the tiers. Several matches go to
        /// SelectItemPage. No match tries a keyword search when that setting is on, and otherwise
        /// shows a toast. Any other failure shows the service messages.
        /// </summary>
        private async void TiersSearchRequest()
        {
            try
            {
                if (KeywordTiers.HasValue(1))
                {
                    // The type is held in a local so both predicates compare against a fixed int.
                    int type = (int)GetTiersTypeEnum();
                    var criteria = new TiersSearchParams
                    {
                        SearchKeywords = KeywordTiers
                    };
                    // Both the code search and the keyword fallback are limited to the counterpart
                    // kind and to non-special tiers.
                    criteria.Predicates.Add(t => t.Type == type);
                    criteria.Predicates.Add(t => t.IsSpecial == false);

                    OperationResults res = _tiersDataService.FindOneByCodes(criteria,
                            out Tiers result, out IList<Tiers> results);

                    if (res.Success)
                    {
                        if (result == null)
                        {
                            throw new ArgumentNullException();
                        }

                        InitTransactionTiers(result.Id);
                    }
                    else if (res.MessagesContains(Constants.IdSearchMultipleItemsFound))
                    {
                        // Each item carries the tiers id, its name and its code, with an empty
                        // string for a null code.
                        var itemList = results.Select(t => new LookupItem
                                {Id = t.Id, Label = t.Nom, SubLabel = t.Code ?? ""})
                            .ToList();

                        var parameters = new NavigationParameters
                        {
                            {Constants.ItemsParam, itemList}
                        };

                        await NavigationService.NavigateAsync(Pages.SelectItemPage, parameters,
                            useModalNavigation: false, false);
                    }
                    else if (res.MessagesContains(Constants.IdSearchNoItemFound))
                    {
                        if (_tiersSearchByKw)
                        {
                            // The same criteria, keywords and predicates are reused for the
                            // keyword search.
                            res = _tiersDataService.FindOneByKeyword(criteria,
                                out Tiers kwResult,
                                out IList<Tiers> kwResults);

                            if (res.Success)
                            {
                                if (kwResult == null)
                                {
                                    throw new ArgumentNullException();
                                }

                                InitTransactionTiers(kwResult.Id);
                            }
                            else if (res.MessagesContains(Constants.IdSearchMultipleItemsFound))
                            {
                                // Several keyword matches open the finder with the keyword
                                // prefilled when the setting is on; otherwise a toast reports
                                // them.
                                if (_tiersUseDispAdvSrch)
                                {
                                    OpenTiersCommand();
                                }
                                else
                                {
                                    NotifUserService.DisplayToast(Constants.TitleSearchNoun,
                                        Constants.MultipleTiersFound);
                                }
                            }
                        }
                        else
                        {
                            NotifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.TiersNotFound);
                        }
                    }
                    else
                    {
                        NotifUserService.DisplayToast(Constants.TitleSearchNoun, res.GetAllMessagesFormatted());
                    }
                }
            }
            catch (Exception e) {
            }
        }

        #endregion

        #region  [-Inside Page Methods-]

        /// <summary>
        /// Each check shows its own dialog except the tiers permission check. The base result is
        /// combined only at the end. Example: if the base returns false, the balance check still
        /// runs and may show its dialog, and then &amp;&amp; returns false without calling
        /// ValidateMontant.
        /// </summary>
        protected override async Task<bool> OnBeforeValidate()
        {
            bool result = await base.OnBeforeValidate();

            // A transaction without a tiers is rejected only for users lacking the
            // permission to create one without a tiers.
            if (CurrentEntity.Tiers == null && !_userManager.CanAccess(Constants.PermCreateTransactDecWithoutTiers))
            {
                return false;
            }
            
            if(await SituationValidated() == false)
                return false;
            
            return result && await ValidateMontant();
        }
        
        /// <summary>
        /// Checks the partner's balance limit for this transaction; a refusal is shown and stops
        /// the save. A transaction without a partner passes.
        /// </summary>
        private async Task<bool> SituationValidated()
        {
            if (CurrentEntity.Tiers == null) return true;
            // Called here so the balance check uses the amount as it is now rather than values
            // from an earlier attempt.
            __beforeSave();
            var result = _situationService.CheckTiersSoldeMax(_forSoldeTransactInfos);
            if (!result.Success)
                await NotifUserService.DisplayDialogAsync(Constants.SoldeTiers, result.GetAllMessagesFormatted());
            return result.Success;
        }

        /// <summary>
        /// Refuses a negative amount; the validator already refuses zero.
        /// </summary>
        private async Task<bool> ValidateMontant()
        {
            if (CurrentEntity.Montant > 0) return true;
            await NotifUserService.DisplayDialogAsync(Constants.Validation, Constants.MontantMustNotEqToZero);
            return false;
        }

        /// <summary>
        /// A new ForSoldeTransactInfos is built on every call. For an edited transaction only the
        /// change in amount is recorded. Example: original 100, now 130 gives a diff of 30, stored
        /// as -30 for an Enc and 30 for other types.
        /// </summary>
        protected override void __beforeSave()
        {
            if (CurrentEntity == null) return;
            _forSoldeTransactInfos = new ForSoldeTransactInfos();
            if (CurrentEntity.Id <= 0)
            {
                // A new transaction records its full amount, signed for its direction as in the
                // edit branch below: an Enc lowers the balance, any other type raises it.
                _forSoldeTransactInfos.IsEnc = CurrentEntity.Type == (int) Constants.TransactType.Enc;
                _forSoldeTransactInfos.Montant = _forSoldeTransactInfos.IsEnc ? -1 * CurrentEntity.Montant : CurrentEntity.Montant;
                _forSoldeTransactInfos.TiersId = CurrentEntity.Tiers?.Id ?? 0;
            }
            else
            {
                // GetOriginalValue from ChangeTracking gives the Montant as it was when tracking
                // began, not the edited value.
                var oldMontant = CurrentEntity.CastToIChangeTrackable().GetOriginalValue(t => t.Montant);
                var montDiff = CurrentEntity.Montant - oldMontant;
                _forSoldeTransactInfos.IsEnc = CurrentEntity.Type == (int) Constants.TransactType.Enc;
                _forSoldeTransactInfos.Montant = _forSoldeTransactInfos.IsEnc ? -1 * montDiff : montDiff;
                _forSoldeTransactInfos.TiersId = CurrentEntity.Tiers?.Id ?? 0;
                _forSoldeTransactInfos.TransactId = CurrentEntity.Id;
            }
            // TiersId is 0 when there is no tiers, which makes __afterSave skip the recalculation.
            _forSoldeTransactInfos.TiersId = CurrentEntity.Tiers?.Id ?? 0;
            _forSoldeTransactInfos.TransactId = CurrentEntity.Id;
        }

        /// <summary>
        /// Declared async void, so the caller does not wait for SituationCalc. It recalculates only
        /// the tiers recorded by the last __beforeSave, and only when its id is positive.
        /// </summary>
        protected override async void __afterSave()
        {
            try
            {
                if (CurrentEntity != null)
                {
                    if (_forSoldeTransactInfos != null && _forSoldeTransactInfos.TiersId > 0)
                    {
                        await _situationService.SituationCalc(_forSoldeTransactInfos.TiersId);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }


        #endregion
    }
}
