/*
 * Backs a quick-add screen: the user marks products, sets their quantities, picks a customer and
 * then opens a document editor that builds a document from the marked products. Selection and
 * quantity are stored on the product records themselves (IsSelected, QaQte) through the product
 * data service, so they live in the data store rather than only in the loaded list. After each
 * change the affected list entry is refreshed and SelectedItems is recounted. Quantities return
 * from the pad popup through CollectData, where _changeQteAfter decides whether the value goes to
 * one remembered product or to every product matching the filters, so the pad must always be
 * opened through SetQuantity or SetQteDisplayed. Initialize needs a valid document type, and a
 * fast-creation event can clear the whole selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Views;
using Sorted = Qualatra.Core.Helpers.Constants.Sorted;
using SrcSynch = Qualatra.Core.Helpers.Constants.SrcSynch;
using NotifType = Qualatra.Core.Helpers.Constants.NotifType;
using ToastPos = Qualatra.Core.Helpers.Constants.ToastPos;
using Context = Qualatra.Core.Helpers.Constants.Context;
using FilterContext = Qualatra.Core.Helpers.Constants.FilterContext;

namespace Qualatra.ViewModels
{
    public partial class QuickAddPageViewModel : ListViewModel<Produit>
    {
        /// <summary>
        /// Target of the next quantity returned by the pad: None means the single product in
        /// _selectedProduitId, All means every product matching the filters. CollectData resets it
        /// to None after applying a quantity.
        /// </summary>
        private SrcChgQte _changeQteAfter;
        /// <summary>
        /// Product whose quantity the pad is editing. It is set to -1 once the quantity is applied,
        /// so a second quantity result without a new SetQuantity call is ignored.
        /// </summary>
        private int _selectedProduitId;
        private readonly ILicenseManager _licenseManager;
        private readonly IProduitDataServiceEx _produitDataService;
        private readonly IPermissionService _permissionService;
        private readonly ITiersDataServiceEx _tiersDataService;
        /// <summary>
        /// Read once in the constructor. TiersSearch uses this and the next flag to decide whether
        /// a code search that finds zero or several customers may fall back to the finder page.
        /// </summary>
        private readonly bool _tiersDispAdvSrch;
        private readonly bool _tiersSearckByKw;
        private QuickAddFilters _filters;

        private DelegateCommand _openTiersFinderCommand;
        private DelegateCommand _barcodeTiersSearchCommand;
        private Tiers _selectedTiers;
        private DelegateCommand<object> _setQteCommand;
        private DelegateCommand<string> _selectionCommand;
        private DelegateCommand<object> _selectItemCommand;
        private DelegateCommand _fastCreatePieceCommand;
        private DelegateCommand _cancelCurrentProdsSelection;
        private DelegateCommand _setQteDisplayedCommand;
        private DelegateCommand _doSearchTiersCommand;

        public QuickAddFilters Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value);
        }

        private string _searchPlaceHolder;
        public string SearchPlaceHolder
        {
            get => _searchPlaceHolder;
            set => SetProperty(ref _searchPlaceHolder, value);
        }

        /// <summary>
        /// These four members throw NotSupportedException, so any base-class path that reads them
        /// fails on this screen.
        /// </summary>
        protected override string AddPageName => throw new NotSupportedException();
        protected override string EditPageName => throw new NotSupportedException();
        protected override string ShowPageName => throw new NotSupportedException();
        protected override SrcSynch DataToSynch => throw new NotSupportedException();

        /// <summary>
        /// Document type taken from Initialize; it stays null until then, and the methods that use
        /// it return early on null.
        /// </summary>
        private PieceType _noBonTypePiece;

        private int _totalItems;
        public int TotalItems
        {
            get => _totalItems;
            set => SetProperty(ref _totalItems, value);
        }

        public QuickAddPageViewModel(IDependencyAg dependencyAg, IProduitDataServiceEx produitDataService,
            ITiersDataServiceEx tiersDataService) : base(dependencyAg)
        {
            _licenseManager = dependencyAg.LicenseManager;
            _produitDataService = produitDataService;
            _permissionService = dependencyAg.PermissionService;
            _tiersDataService = tiersDataService;
            _changeQteAfter = SrcChgQte.None;

            // Subscribed here and removed in Destroy, so the handler does not outlive the view
            // model.
            EventAggregator
                .GetEvent<AfterPieceFastCreatedEvent>()
                .Subscribe(OnFastPieceCreation);

            _tiersDispAdvSrch = AppSettings.TiersDispAdvSrch;
            _tiersSearckByKw = AppSettings.TiersSearckByKw;

            Filters = new QuickAddFilters();
        }

        private void OnFastPieceCreation()
        {
            var resetAfterCreate = AppSettings.QaResetAfterCreatePiece;
            if (!resetAfterCreate)
                return;

            // The stored selection is cleared first so that the following Load shows the products
            // unmarked.
            ResetSelection();
            Load();
        }

        protected override Expression<Func<Produit, object>> OrderBy()
        {
            // Builds the expression p => p.Designation by hand. Designation fits the object return
            // type directly because it is a reference type; a value-type property would need an
            // Expression.Convert node.
            var expressionParameter = Expression.Parameter(typeof(Produit));
            return Expression.Lambda<Func<Produit, object>>(
                Expression.Property(expressionParameter, nameof(Produit.Designation)),
                expressionParameter);
        }

        /// <summary>
        /// Ascending: the designation ordering above is the only ordering given.
        /// </summary>
        protected override Sorted GetSortOrder() => Sorted.ASC;

        protected override IList<Expression<Func<Produit, bool>>> GetWhereArray()
            => Filters.GetWhereFiltersArray();

        /// <summary>
        /// Applies one selection state and quantity to every stored product matching the filters,
        /// not only to the loaded Items, and writes them in one bulk update. No match means no
        /// update and no recount. List entries are not refreshed here, so callers reload
        /// afterwards.
        /// </summary>
        private void SelectProducts(bool selection, double qte = 0)
        {
            var whereClause = Filters.GetWhereFiltersArray();
            var produits = _produitDataService.Get<Produit>(whereClause).ToList();

            if (!produits.Any())
                return;

            produits.ForEach(a =>
            {
                a.IsSelected = selection;
                a.QaQte = qte;
            });

            if (!produits.Any())
                return;

            _produitDataService.UpdateBulk(produits);
            UpdateSelectedItems();
        }

        /// <summary>
        /// Reloads one product from the store by id, sets its flags and saves it. Only a successful
        /// save refreshes its list entry and the count. Ids of zero or below and unknown ids are
        /// ignored. Example: toggling unselected product 7 calls this with (true, 7, 1) and stores
        /// IsSelected = true, QaQte = 1.
        /// </summary>
        private void SelectProduct(bool selection, int id, double qte = 0)
        {
            int idProd = id;

            if (idProd <= 0)
                return;

            var whereClause = new List<Expression<Func<Produit, bool>>>
            {
                prod => prod.Id == idProd
            };

            var produit = _produitDataService.Get<Produit>(whereClause).FirstOrDefault();

            if (produit == null)
                return;

            produit.IsSelected = selection;
            produit.QaQte = qte;

            if (!_produitDataService.Update(produit))
                return;

            UpdateProductInCurrentListView(produit.Id);
            UpdateSelectedItems();
        }

        /// <summary>
        /// Swaps the list entry for a fresh copy from DataService so the view shows the new flags.
        /// If the product is not in Items, FirstOrDefault gives null, IndexOf gives -1 and nothing
        /// changes.
        /// </summary>
        private void UpdateProductInCurrentListView(int produitIdUpd)
        {
            int idPrd = produitIdUpd;

            if (idPrd <= 0)
                return;

            var prod = DataService.GetById<Produit>(idPrd);

            var prodExist = Items.FirstOrDefault(produit => produit.Id == idPrd);
            var indexExist = Items.IndexOf(prodExist);

            if (indexExist < 0)
                return;

            Items[indexExist] = prod;
        }

        private void ToggleSelection(object obj)
        {
            if (!(obj is Produit prod))
                return;

            // Deselecting sets the quantity back to 0; selecting starts it at 1.
            if (prod.IsSelected)
                SelectProduct(false, prod.Id);
            else
                SelectProduct(true, prod.Id, 1);

            // With filters on, the whole list is reloaded instead of relying only on the
            // single-entry refresh.
            if (Filters.IsFiltersApplied)
                Load();
        }

        private void UpdateSelectedItems()
        {
            // Counts selected products across the whole store, so the badge is independent of the
            // current filters.
            List<Expression<Func<Produit, bool>>> selectWhereClause = new List<Expression<Func<Produit, bool>>>();
            selectWhereClause.Add(
                produit => produit.IsSelected
            );

            SelectedItems = _produitDataService.Count(selectWhereClause);
        }

        /// <summary>
        /// Single-product path for a quantity returned by the pad; the product is selected with
        /// that quantity.
        /// </summary>
        private void SelectProduct(double qte)
        {
            if (_selectedProduitId <= 0)
                return;

            SelectProduct(true, _selectedProduitId, qte);
            _selectedProduitId = -1;
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The document type is required. A missing key, a non-positive id or an id with no
            // stored type throws, so the page cannot run without a type. A non-int value fails the
            // cast.
            if (!parameters.ContainsKey(Constants.TypePieceParam))
                throw new ArgumentNullException(Constants.DataCannotBeNull);

            var typeId = (int)parameters[Constants.TypePieceParam];
            if (typeId <= 0)
                throw new ArgumentNullException(Constants.DataMustBeGtZero);

            _noBonTypePiece = _produitDataService.GetById<PieceType>(typeId);

            if (_noBonTypePiece == null)
                throw new ArgumentNullException(Constants.DataMustBeGtZero);

            // A customer id is optional; when given, the customer is preselected.
            if (parameters.ContainsKey(Constants.TiersIdParam))
                InitializeTiers((int)parameters[Constants.TiersIdParam]);

            SetTitlePageByPieceType();
        }

        protected override void ExtraInit()
        {
            base.ExtraInit();
            // TotalItems counts every product regardless of filters.
            TotalItems = _produitDataService.ItemsCount<Produit>();
            UpdateSelectedItems();
        }

        private void SetTitlePageByPieceType()
        {
            if (_noBonTypePiece == null)
                return;

            // The title is the fixed text, a non-breaking space, a normal space, then the type's
            // abbreviation.
            Title = $"{Constants.TitleQuickAdd2}{(char)160}{(char)32}{_noBonTypePiece.Abr}";
        }

        public DelegateCommand OpenTiersFinderCommand =>
            _openTiersFinderCommand ??= new DelegateCommand(OpenTiersFinder);

        public DelegateCommand BarcodeTiersSearchCommand =>
            _barcodeTiersSearchCommand ??= new DelegateCommand(BarcodeTiersSearch);

        /// <summary>
        /// Returns without scanning unless the camera permission status is Granted. The scanned
        /// code comes back later in CollectData as BarcodeParam, which starts a customer search.
        /// </summary>
        private async void BarcodeTiersSearch()
        {
            var per = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);

            if (per != PermissionStatus.Granted)
                return;

            var result = await NavigationService.NavigateAsync(Pages.PopScanPage);

            // A failed navigation is reported as a toast with the exception message.
            if (result.Exception != null)
            {
                NotifUserService
                    .DisplayToast(Constants.ErrorDtTitle,
                        result.Exception.Message,
                        NotifType.NtProblem,
                        ToastPos.Top);

                return;
            }

            if (result.Exception == null && result.Success)
                return;
        }

        private string _keywordTiers;
        public string KeywordTiers
        {
            get => _keywordTiers;
            set => SetProperty(ref _keywordTiers, value);
        }

        /// <summary>
        /// The current keyword prefills the finder. The chosen customer comes back in CollectData
        /// as SelectedEntityIdParam.
        /// </summary>
        private async void OpenTiersFinder()
        {
            var parameters = new NavigationParameters();
            parameters[Constants.FinderKeywordParam] = KeywordTiers;

            var result = await NavigationService
                .NavigateAsync(Pages.TiersFinderPage, parameters);

            if (result.Exception != null)
            {
                NotifUserService
                    .DisplayToast(Constants.ErrorDtTitle,
                        result.Exception.Message,
                        NotifType.NtProblem,
                        ToastPos.Top);

                return;
            }

            if (result.Exception == null && result.Success)
                return;
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            // The keys are checked in this order: quantity, barcode, selected customer id,
            // filters. The first one present is handled and the rest are ignored.
            if (!parameters.Any())
                return;

            if (parameters.ContainsKey(Constants.QteParam))
            {
                // The pad must return a boxed double; any other type fails this cast.
                var nvQte = (double)parameters[Constants.QteParam];

                if (_changeQteAfter == SrcChgQte.None)
                    SelectProduct(nvQte);

                if (_changeQteAfter == SrcChgQte.All)
                    ChangeAllItemsQuantity(nvQte);

                // Reset so the next pad result defaults to the single-product path.
                _changeQteAfter = SrcChgQte.None;
                return;
            }
            
            if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                // The scanned text is treated as a customer code and searched at once.
                KeywordTiers = (string)parameters[Constants.BarcodeParam];

                TiersSearch();

                return;
            }

            if (parameters.ContainsKey(Constants.SelectedEntityIdParam))
            {
                InitializeTiers((int)parameters[Constants.SelectedEntityIdParam]);
                return;
            }

            // The filter page returns its filters under the context's name. This branch is checked
            // last, so a quantity, barcode or selected-id parameter in the same set wins and the
            // filters are ignored.
            var key = $"{FilterContext.QuickAdd}";

            if (!parameters.ContainsKey(key))
                return;

            Filters = (QuickAddFilters)parameters[key];
            FiltersApplied();
        }

        private void FiltersApplied() => Load();

        /// <summary>
        /// Looks customers up by exact Code. A blank keyword clears the customer. Exactly one match
        /// selects it. With zero or several matches, a toast is shown if keyword search or advanced
        /// search is off; otherwise the finder page opens with the keyword. Example: code "C1"
        /// matching two customers with both settings on opens the finder.
        /// </summary>
        private async void TiersSearch()
        {
            if (string.IsNullOrWhiteSpace(KeywordTiers))
            {
                SelectedTiers = null;
                return;
            }

            var tiersExist = _tiersDataService
                .Get<Tiers>(d => d.Code == KeywordTiers)
                .Select(tiers => new LookupItem
                {
                    Id = tiers.Id,
                    Label = tiers.Nom,
                    SubLabel = tiers.Code ?? ""
                }).ToList();

            if (tiersExist.Count == 1)
            {
                InitializeTiers(tiersExist.FirstOrDefault().Id);
                return;
            }

            if (!tiersExist.Any() || tiersExist.Count > 1)
            {
                if (!_tiersSearckByKw)
                {
                    NotifUserService
                        .DisplayToast(Constants.NoData,
                            Constants.OnlyCodeSearchSet,
                            NotifType.NtNormal,
                            ToastPos.Top);
                    return;
                }

                if (!_tiersDispAdvSrch)
                {
                    NotifUserService
                        .DisplayToast(Constants.NoData,
                            Constants.AdvSrchNotEnabled,
                            NotifType.NtNormal,
                            ToastPos.Top);
                    return;
                }

                OpenTiersFinder();
            }
        }

        public Tiers SelectedTiers
        {
            get => _selectedTiers;
            // Also raises a change for the Tiers alias so bindings on either name refresh.
            set => SetProperty(ref _selectedTiers, value, () => RaisePropertyChanged(nameof(Tiers)));
        }

        /// <summary>
        /// The chosen customer under the name InfosTiersView binds.
        /// </summary>
        public Tiers Tiers => SelectedTiers;

        private void InitializeTiers(int id)
        {
            // The keyword is cleared after loading, so the search box empties once a customer is
            // set.
            SelectedTiers = _produitDataService.GetById<Tiers>(id);
            KeywordTiers = string.Empty;
        }

        private void ChangeAllItemsQuantity(double qte)
        {
            // Marks every filtered product as selected with the same quantity, then reloads so the
            // list shows it.
            SelectProducts(true, qte);
            Load();
            _changeQteAfter = SrcChgQte.None;
        }

        /// <summary>
        /// Checks run in order, each showing a toast on failure: the type is known, the license
        /// allows document work, at least one product is selected, and a customer is chosen unless
        /// the type is 23 or 24. Only then is the editor opened.
        /// </summary>
        private async void ChangeQuantityExecute()
        {
            if (_noBonTypePiece == null)
                return;

            var licenseInfo = await _licenseManager.CanAccess(Context.Piece);

            if (!licenseInfo.Success)
            {
                NotifUserService.DisplayToast(
                    Constants.LicenseTitle,
                    licenseInfo.GetAllMessagesFormatted(),
                    NotifType.Warning,
                    ToastPos.Top);
                return;
            }

            var itemsSelected = _produitDataService
                .ItemsCount<Produit>(prod => prod.IsSelected) > 0;

            if (!itemsSelected)
            {
                NotifUserService
                    .DisplayToast(Constants.TitleQuickAdd,
                        Constants.NoData,
                        NotifType.NtNormal,
                        ToastPos.Top);
                return;
            }

            if (_noBonTypePiece.Id != 23 && _noBonTypePiece.Id != 24 && SelectedTiers == null)
            {
                NotifUserService
                    .DisplayToast(Constants.TitleQuickAdd,
                        Constants.ChooseTiers,
                        NotifType.Warning,
                        ToastPos.Top);
                return;
            }

            SetPieceQuantityFast();
        }

        /// <summary>
        /// Opens the document editor in fast-create mode, which builds the document from the
        /// selected products. A loading or unloading (types 23 and 24) goes to its own editor
        /// with its load type shifted down by ten (as the dashboard does) and needs no customer.
        /// </summary>
        private async void SetPieceQuantityFast()
        {
            var parameters = new NavigationParameters { { Constants.FastCreateDataParam, true } };
            if (_noBonTypePiece.Id == 23 || _noBonTypePiece.Id == 24)
            {
                parameters.Add(Constants.TypePieceParam, _noBonTypePiece.Id - 10);
                parameters.Add(Constants.TypeChrgParam, _noBonTypePiece.Id - 10);
                await NavigationService.NavigateAsync(Pages.ChargementEditPage, parameters, false, UseAnimation);
                return;
            }
            // SelectedTiers cannot be null here, because ChangeQuantityExecute requires it for
            // these types.
            parameters.Add(Constants.TypePieceParam, _noBonTypePiece.Id);
            parameters.Add(Constants.TiersIdParam, SelectedTiers.Id);
            await NavigationService.NavigateAsync(Pages.PieceEditPage, parameters, false, UseAnimation);
        }

        /// <summary>
        /// Opens the quantity pad for one product; the quantity comes back as QteParam and is
        /// applied to that product.
        /// </summary>
        private async void SetQuantity(object obj)
        {
            if (!(obj is Produit prod))
                return;
            // Remembers the product for CollectData; the pad opens prefilled with its current
            // quantity.
            _selectedProduitId = prod.Id;
            _changeQteAfter = SrcChgQte.None;
            await NavigationService.NavigateAsync(Pages.PopQtePad, new NavigationParameters { { Constants.QteParam, prod.QaQte } }, false, UseAnimation);
        }

        /// <summary>
        /// Clears the customer and unmarks and zeroes every selected product in one bulk update.
        /// The count and the list are refreshed only if that update succeeds.
        /// </summary>
        private void ResetSelection()
        {
            SelectedTiers = null;//Reset search

            var noSelection = new List<Produit>();
            var itemsSelected = _produitDataService
                .Get<Produit>(produit => produit.IsSelected, false);

            noSelection.AddAll(itemsSelected);
            noSelection.ForEach(a =>
            {
                a.IsSelected = false;
                a.QaQte = 0;
            });

            if (!_produitDataService.UpdateBulk(noSelection))
                return;

            UpdateSelectedItems();
            Load();
        }

        private void SpecialSelection(string action)
        {
            // "true" (in any case), what the select-all item passes, selects with quantity 1. Any
            // other action deselects everything that matches the filters.
            var select = action.ToLower() == "true";

            var qte = select
                ? 1
                : 0;

            // When the pad setting is on, select-all opens the pad instead of selecting with
            // quantity 1. The pad's result is then applied to all filtered products through the
            // All path. The list is reloaded here before that result arrives.
            if (select)
                if (AppSettings.QaDisplayQtePad)
                {
                    SetQteDisplayed();
                    Load();
                    return;
                }

            SelectProducts(select, qte);
            Load();
        }

        public DelegateCommand<object> SetQteCommand =>
            _setQteCommand ??= new DelegateCommand<object>(SetQuantity);

        public DelegateCommand<string> SelectionCommand =>
            _selectionCommand ??= new DelegateCommand<string>(SpecialSelection);

        public DelegateCommand<object> SelectItemCommand =>
            _selectItemCommand ??= new DelegateCommand<object>(ToggleSelection);

        public DelegateCommand FastCreatePieceCommand =>
            _fastCreatePieceCommand ??= new DelegateCommand(ChangeQuantityExecute);

        public DelegateCommand CancelCurrentProdsSelectionCommand =>
            _cancelCurrentProdsSelection ??= new DelegateCommand(CancelProdSelection);

        public DelegateCommand SetQteDisplayedCommand =>
            _setQteDisplayedCommand ??= new DelegateCommand(SetQteDisplayed);

        private async void CancelProdSelection()
        {
            // The selection is cleared only after the user confirms.
            var result = await NotifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.CancelProdSelection);

            if (!result)
                return;

            ResetSelection();
        }

        private async void SetQteDisplayed()
        {
            var name = Pages.PopQtePad;
            // The quantity returned by the pad goes to every displayed product.
            _changeQteAfter = SrcChgQte.All;
            var param = new NavigationParameters();
            // The pad opens prefilled with quantity 1.
            param[Constants.QteParam] = 1d;

            // Opened with modal navigation and animation.
            var navigation = await NavigationService
                .NavigateAsync(name, param, true, true);

            if (!navigation.Success)
                return;
        }

        private int _selectedItems;
        public int SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public override void Destroy()
        {
            // Removes the subscription added in the constructor.
            EventAggregator
                .GetEvent<AfterPieceFastCreatedEvent>()
                .Unsubscribe(OnFastPieceCreation);
        }

        public DelegateCommand DoSearchTiersCommand =>
            _doSearchTiersCommand ??= new DelegateCommand(DoSearchTiersCommandExecute);

        /// <summary>
        /// Refuses with a toast when there is no type or the type is 23 or 24, since those
        /// documents need no customer. This blocks customer search for them.
        /// </summary>
        private bool AreCurrentSelectionCouldBeReseted()
        {
            var typeAr = _noBonTypePiece;
            if (typeAr == null || _noBonTypePiece.Id == 23 ||
                                   _noBonTypePiece.Id == 24)
            {
                NotifUserService.DisplayToast(Constants.NaTitle, Constants.NaMsg, NotifType.NtNormal, ToastPos.Top);
                return false;
            }

            return true;
        }
        
        private void DoSearchTiersCommandExecute()
        {
            if (!AreCurrentSelectionCouldBeReseted())
                return;

            TiersSearch();
        }

        /// <summary>
        /// Target of a pad quantity: one product or all filtered products.
        /// </summary>
        private enum SrcChgQte { None, All }
    }
}
