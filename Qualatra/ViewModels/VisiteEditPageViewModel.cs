/*
 * Drives the page for creating or editing a visit (Visite) linked to a partner (Tiers), including
 * choosing that partner and gating the save. Initialize prepares a new visit from navigation
 * parameters, loads the status list, selects the visit's status and builds the page title. The
 * partner can be chosen in three ways: typing a keyword, scanning a barcode, or picking from a
 * finder or list page. Each route ends by setting _idTiers and calling LoadTiers, which puts the
 * result on CurrentEntity.Tiers. Before validation runs, the visit can be stamped with the device
 * position and checked for proximity to the partner.
 */
using FluentValidation;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class VisiteEditPageViewModel : BasicEntityEditPageViewModel<Visite>, IDestructible
    {
        #region Private Fields

        private String _searchPlaceHolder;
        String? _keywordTiers;

        private ObservableCollection<StatutVisite> _statutsVisites;
        private StatutVisite _selectedStatut;
        private readonly ITiersDataServiceEx _tiersService;
        private readonly ILocationService _locationService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Both flags are read from AppSettings once in the constructor, so a settings change only
        /// takes effect for view models created later.
        /// </summary>
        private readonly Boolean _isMultipleFindAllowed;
        private readonly Boolean _isFoundBykeyworkAllowed;

        private DelegateCommand? _barcodeSearchTiersCommand;
        private DelegateCommand? _quickSelectTiersCommand;
        private DelegateCommand? _openTiersFinderCommand;

        /// <summary>
        /// Holds the id of the partner to load. Each route sets it just before calling LoadTiers,
        /// and a value of zero or less makes LoadTiers do nothing.
        /// </summary>
        private Int32 _idTiers;

        #endregion Private Fields

        #region Public Properties

        public String SearchPlaceHolder { get => _searchPlaceHolder; set => SetProperty(ref _searchPlaceHolder, value); }

        /// <summary>
        /// Created lazily on first access, so callers never see null.
        /// </summary>
        public ObservableCollection<StatutVisite> StatutsVisites => _statutsVisites ??= new ObservableCollection<StatutVisite>();

        public String? KeywordTiers { get => _keywordTiers; set => SetProperty(ref _keywordTiers, value); }

        #endregion Public Properties

        #region Constructors

        public VisiteEditPageViewModel(IDependencyAg dependencyAg, VisiteValidator validator, ITiersDataServiceEx tiersDataService, ILocationService locationService) : base(dependencyAg, validator)
        {
            _tiersService = tiersDataService;
            _locationService = locationService;
            _permissionService = dependencyAg.PermissionService;
            _isMultipleFindAllowed = AppSettings.TiersDispAdvSrch;
            _isFoundBykeyworkAllowed = AppSettings.TiersSearckByKw;
            // The placeholder invites a keyword search only when keyword lookup is enabled;
            // otherwise it asks for a code.
            SearchPlaceHolder = _isFoundBykeyworkAllowed ? Constants.TitleSearchVerb : Constants.SearchByCode;
        }

        #endregion Constructors

        #region Protected Methods

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // An Id of zero or less is treated as a new visit. Existing visits keep their stored
            // type, partner and date untouched.
            if (CurrentEntity.Id <= 0)
            {
                if (parameters.ContainsKey(Constants.TiersTypeId))
                {
                    // The type is required because the search filter, the finder page and the
                    // title all depend on it.
                    CurrentEntity.Type = (Int32)parameters[Constants.TiersTypeId];
                    if (parameters.ContainsKey(Constants.TiersIdParam))
                    {
                        _idTiers = (Int32)parameters[Constants.TiersIdParam];
                        LoadTiers();
                    }
                    else if (CurrentEntity.Tiers != null)
                    {
                        // A partner already attached with a positive id is reloaded in full from
                        // the partner service.
                        if (CurrentEntity.Tiers.Id > 0)
                        {
                            CurrentEntity.Tiers = _tiersService.GetById<Tiers>(CurrentEntity.Tiers.Id);
                        }
                    }

                    CurrentEntity.Date = DateTime.Today;
                }
                else
                {
                    // A new visit that arrives without a type parameter stops initialization here.
                    throw new ArgumentNullException("Tiers id is required for new visite");
                }
            }

            // The list must be filled before the next call, because that call looks up the
            // entity's status in this list.
            InitStatutsVisites();

            InitStatutVisitByCurrentEntity();

            SetTitle();
            InvalidateCanExecuteCommands();
        }

        private void InitStatutsVisites()
        {
            StatutsVisites.Clear();
            _tiersService.GetAll<StatutVisite>().ForEach(AddStatutVisite);
        }

        /// <summary>
        /// If the list has no status with a matching id, FirstOrDefault returns null. The setter
        /// ignores null, so the current selection stays as it was.
        /// </summary>
        private void InitStatutVisitByCurrentEntity()
        {
            if (CurrentEntity.StatutVisite != null)
            {
                // The match is by Id, so the selected item is one of the list's own objects, which
                // is what the bound picker can show.
                SelectecStatus = StatutsVisites.FirstOrDefault(a => a.Id == CurrentEntity.StatutVisite.Id);
            }
        }

        /// <summary>
        /// A null value is dropped before SetProperty, so a binding can never clear the selection.
        /// Every accepted value is passed on to the entity through UpdateSelectedStatus.
        /// </summary>
        public StatutVisite SelectecStatus { get => _selectedStatut; set { if (value == null) { return; } SetProperty(ref _selectedStatut, value); UpdateSelectedStatus(); } }

        private void UpdateSelectedStatus()
        {
            // When the ids already match, the entity keeps its existing status object and nothing
            // is reassigned.
            if (SelectecStatus == null || (CurrentEntity.StatutVisite != null && SelectecStatus.Id == CurrentEntity.StatutVisite.Id))
            {
                return;
            }
            CurrentEntity.StatutVisite = SelectecStatus;
        }

        private String GetTiersLabel()
        {
            if (CurrentEntity != null)
            {
                // Type is compared with the enum values cast to int. Any other value falls back to
                // the generic partner label.
                switch (CurrentEntity.Type)
                {
                    case (int)Constants.TiersTypeEnum.Frns:
                        return Constants.TitleFournisseur;
                    case (int)Constants.TiersTypeEnum.Clis:
                        return Constants.TitleClient;
                    default:
                        return Constants.TitleTiers;
                }
            }
            return Constants.TitleTiers;
        }

        /// <summary>
        /// A sent visit is always titled as read-only, whatever its Id. For example, an unsent
        /// visit with Id 0 and the supplier type gets TitleAdd, then TitleVisite, then
        /// TitleFournisseur, separated by spaces.
        /// </summary>
        private void SetTitle()
        {
            String titleAction;
            if (CurrentEntity.IsSent)
            {
                titleAction = "Lecture";
            }
            else
            {
                titleAction = CurrentEntity.Id > 0 ? Constants.TitleModify : Constants.TitleAdd;
            }

            String tiersType = GetTiersLabel();

            Title = titleAction + " " + Constants.TitleVisite + " " + tiersType;
        }

        #endregion Protected Methods

        #region Command

        /// <summary>
        /// Each command is built once on first access and cached in its field.
        /// </summary>
        public DelegateCommand BarcodeTiersSearchCommand => _barcodeSearchTiersCommand ??= new DelegateCommand(BarcodeTiersSearchCommand_Executed);

        public DelegateCommand QuickSelectTiersCommand => _quickSelectTiersCommand ??= new DelegateCommand(QuickSearchTiersCommand_Executed);

        public DelegateCommand OpenTiersFinderCommand => _openTiersFinderCommand ??= new DelegateCommand(OpenTiersFinderCommand_Executed);

        private async void OpenTiersFinderCommand_Executed()
        {
            // The finder receives the visit's partner type and a non-special flag, so it lists the
            // same kind of partners that the quick search filters on.
            NavigationParameters parameters = new NavigationParameters
            {
                { Constants.TiersTypeId, CurrentEntity.Type },
                { Constants.IsTiersSpecialParam, false }
            };
            // The typed keyword is forwarded only when it passes HasValue(1), so the finder opens
            // pre-filtered with it.
            if (KeywordTiers.HasValue(1))
            {
                parameters.Add(Constants.FinderKeywordParam, KeywordTiers);
            }
            await NavigationService.NavigateAsync(Pages.TiersFinderPage, parameters, useModalNavigation: false, animated: UseAnimation);
        }

        private async void BarcodeTiersSearchCommand_Executed()
        {
            PermissionStatus camStatus = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);
            // If camera permission is not granted, the command ends silently, with no navigation
            // and no message.
            if (camStatus == PermissionStatus.Granted)
            {
                await NavigationService.NavigateAsync(Pages.PopScanPage, useModalNavigation: false, animated: UseAnimation);
            }
        }

        #endregion Command

        #region Base page

        protected override void CollectData(INavigationParameters parameters)
        {
            // A navigation with no parameters leaves the visit unchanged.
            if (!parameters.Any())
            {
                return;
            }

            // A selected id takes precedence over a barcode when both keys are present.
            if (parameters.ContainsKey(Constants.SelectedEntityIdParam))
            {
                _idTiers = (Int32)parameters[Constants.SelectedEntityIdParam];
                LoadTiers();
            }
            else if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                String barcode = (String)parameters[Constants.BarcodeParam];
                SearchTiersByCode(barcode);
            }
        }

        private void LoadTiers()
        {
            if (_idTiers <= 0)
            {
                return;
            }
            // The result is assigned through SetTiersResult even when the lookup returns null.
            Tiers tiers = DataService.GetById<Tiers>(_idTiers);
            SetTiersResult(tiers);
        }

        private void SetTiersResult(Tiers? tiers)
        {
            CurrentEntity.Tiers = tiers;
        }

        private void SearchTiersByCode(String? barcode)
        {
            if (!barcode.HasValue(1))
            {
                return;
            }

            // The barcode is copied into KeywordTiers because the quick search reads its input
            // from that property.
            KeywordTiers = barcode;
            QuickSearchTiersCommand_Executed();
        }

        private async void QuickSearchTiersCommand_Executed()
        {
            // The search runs as a cascade: first by code, then, if nothing matched and keyword
            // search is allowed, by keyword. Each stage either loads a single match, hands several
            // matches to a selection page, or reports the outcome in a toast.
            if (KeywordTiers.HasValue(1))
            {
                //Search tiers by code
                // Kept as an int: the query would compare Type with the enum's name.
                var tType = CurrentEntity.Type;
                var tiersFilter = new TiersSearchParams()
                {
                    SearchKeywords = KeywordTiers,
                };
                // Both stages share this filter, so only non-special partners of the visit's type
                // can match.
                tiersFilter.Predicates.Add(a => a.Type == tType);
                tiersFilter.Predicates.Add(a => a.IsSpecial == false);
                // On success the single match comes back in tiersResult; on a multiple-match
                // result the candidates come back in tiersFound.
                OperationResults opSearchByCode = _tiersService.FindOneByCodes(tiersFilter, out Tiers tiersResult, out IList<Tiers> tiersFound);
                if (opSearchByCode.Success)
                {
                    if (tiersResult == null)
                    {
                        throw new ArgumentNullException();
                    }

                    _idTiers = tiersResult.Id;
                    LoadTiers();
                    return;
                }

                if (opSearchByCode.MessagesContains(Constants.IdSearchMultipleItemsFound))
                {
                    // The code fills the sub-label and is blanked when missing, so each row shows
                    // the partner's name with its code beneath.
                    List<LookupItem> items = tiersFound.Select(p => new LookupItem() { Id = p.Id, Label = p.Nom, SubLabel = p.Code ?? ""}).ToList();

                    NavigationParameters pagePms = new NavigationParameters
                    {
                        { Constants.ItemsParam, items }
                    };
                    // The selection page receives only the matched items and opens without
                    // animation.
                    await NavigationService.NavigateAsync(Pages.SelectItemPage, pagePms, useModalNavigation: false, false);
                    return;
                }

                if (opSearchByCode.MessagesContains(Constants.IdSearchNoItemFound))
                {
                    if (_isFoundBykeyworkAllowed)
                    {
                        OperationResults opSearchByKeyWords = _tiersService.FindOneByKeyword(tiersFilter, out Tiers tiersResult2, out IList<Tiers> tiersList);
                        if (opSearchByKeyWords.Success)
                        {
                            if (tiersResult2 == null)
                            {
                                throw new ArgumentNullException();
                            }

                            _idTiers = tiersResult2.Id;
                            LoadTiers();
                            return;
                        }

                        if (opSearchByKeyWords.MessagesContains(Constants.IdSearchMultipleItemsFound))
                        {
                            // With advanced search enabled, several keyword matches open the
                            // finder page with the same keyword instead of showing a toast.
                            if (_isMultipleFindAllowed)
                            {
                                OpenTiersFinderCommand_Executed();
                                return;
                            }
                            NotifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.MultipleTiersFound);
                            return;
                        }
                    }

                    // This point is reached when keyword search is disabled, or when the keyword
                    // search neither succeeded nor reported several matches.
                    NotifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.TiersNotFound);
                    return;
                }

                // Any other failure of the code search shows all of its messages together.
                NotifUserService.DisplayToast(Constants.TitleSearchNoun, opSearchByCode.GetAllMessagesFormatted());
                return;
            }
        }

        /// <summary>
        /// The &amp;&amp; operators short-circuit in order: base validation, then the location
        /// stamp, then the proximity check. SelectLocationUser always returns true, so only the
        /// base step or the proximity check can stop the save.
        /// </summary>
        protected override async Task<bool> OnBeforeValidate() => await base.OnBeforeValidate() && await SelectLocationUser() && await VerifyCurrentPositions();

        /// <summary>
        /// Stamps the visit with the device position when the settings ask for it; no position
        /// leaves it unstamped.
        /// </summary>
        private async Task<bool> SelectLocationUser()
        {
            if (!AppSettings.VisiteSaveCurrentLocation) return true;
            var position = await _locationService.GetCurrentLocation();
            if (position.Data is Plugin.Geolocator.Abstractions.Position location)
            {
                // The invariant culture always writes a dot as the decimal separator, so 45.5 is
                // stored as "45.5" even on a device that writes "45,5".
                CurrentEntity.Latitude = location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                CurrentEntity.Longitude = location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return true;
        }

        /// <summary>
        /// With the proximity check on, the device must be within the tolerated distance of the
        /// partner; a refusal is shown and stops the save.
        /// </summary>
        private async Task<bool> VerifyCurrentPositions()
        {
            // The check is skipped when the setting is off or no partner is attached.
            if (!AppSettings.VisiteCheckProximite || CurrentEntity.Tiers == null) return true;
            // The partner's stored coordinates and the tolerated distance from AppSettings are
            // passed to the location service, which decides whether the device is close enough.
            var result = await _locationService.WithinArea(CurrentEntity.Tiers.Latitude, CurrentEntity.Tiers.Longitude, AppSettings.ToleratedDistance);
            if (!result.Success)
                await NotifUserService.DisplayDialogAsync(Constants.TitleMap, result.GetAllMessagesFormatted());
            return result.Success;
        }

        #endregion Base page

        /// <summary>
        /// Nothing is released here, because the view model holds no subscriptions or handles of
        /// its own.
        /// </summary>
        public void Destroy()
        {
        }

        /// <summary>
        /// Passed as a method group to ForEach in InitStatutsVisites.
        /// </summary>
        private void AddStatutVisite(StatutVisite sVisite)
        {
            StatutsVisites.Add(sVisite);
        }
    }
}
