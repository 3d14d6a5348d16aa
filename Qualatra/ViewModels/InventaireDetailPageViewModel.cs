/*
 * Lists and edits the lines of one inventory, each loaded with its product and inventory and
 * restricted to the inventory whose id arrives in Initialize. Commands open other pages: the
 * quantity option popup, quantity pad, barcode scanner, product finder, line edit page, import
 * parameters popup and filters page. Their results come back as navigation parameters, which
 * CollectData dispatches by key to the matching handler. Adding a product either raises the
 * quantity of its existing line, asks how to apply the quantity, opens the edit page, or creates a
 * new line after a licence check, depending on two app settings. Two fields carry a value across a
 * page round trip: m_keywordProduitId for the option popup and m_selectedItemNeedUpdQteInDetail
 * for the quantity pad.
 */
using DryIoc;
using AutoMapper;
using Qualatra.Core.Security;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Qualatra.Core.Helpers.Constants;
using Plugin.Permissions.Abstractions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using Qualatra.Views;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Extensions;
using System.Collections.Specialized;
using Prism.Commands;
using Prism.Navigation;

namespace Qualatra.ViewModels
{
    public class InventaireDetailPageViewModel : ListViewModel<InventaireDetail>
    {
        private readonly bool _dispAdvSrch;
        private readonly bool _searchByKw;
        private string _searchProduitPlaceHolder;
        private readonly IInventaireDataService _invDataService;
        private readonly ILicenseManager _licenseManager;
        private readonly IProduitDataServiceEx _produitDataService;
        private readonly INotifUserService _notifUserService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Read once at construction; when true, QuickAdd opens the edit page for both existing and
        /// new lines, and this takes precedence over alwaysAddMode.
        /// </summary>
        private readonly bool alwaysShowEditPage;
        /// <summary>
        /// Only used when alwaysShowEditPage is false: adding a product that already has a line
        /// opens the quantity option popup instead of adding one.
        /// </summary>
        private readonly bool alwaysAddMode;
        /// <summary>
        /// Inventory whose lines are shown; set in Initialize and then used by the where clause,
        /// the title, new lines built by ReturnInitViewData and DeleteAllItems.
        /// </summary>
        private Inventaire m_inv;
        private readonly IUserManagerService _userManager;
        private DetInvFilters _filters;
        private string _keyword;
        /// <summary>
        /// Add, edit and show all lead to the same line edit page.
        /// </summary>
        protected override string AddPageName => Pages.InventaireDetailLineEdit;

        protected override string EditPageName => Pages.InventaireDetailLineEdit;

        protected override string ShowPageName => Pages.InventaireDetailLineEdit;

        protected override SrcSynch DataToSynch => SrcSynch.Invs;

        public string SearchProduitPlaceHolder { get => _searchProduitPlaceHolder; set => SetProperty(ref _searchProduitPlaceHolder, value); }
        public string Keyword
        {
            get => _keyword; set
            { SetProperty(ref _keyword, value); }
        }

        public InventaireDetailPageViewModel(IDependencyAg dependencyAg, 
            IInventaireDataService invDataService, 
            IProduitDataServiceEx produitDataService) : base(dependencyAg)
        {
            _invDataService = invDataService;
            _licenseManager = dependencyAg.LicenseManager;
            _produitDataService = produitDataService;
            _notifUserService = dependencyAg.NotifUserService;
            _permissionService = dependencyAg.PermissionService;
            alwaysShowEditPage = AppSettings.AlwaysShowInvDetailEditPage;
            alwaysAddMode = AppSettings.AlwaysDisplayAddOptionsInv;
            _dispAdvSrch = AppSettings.DispAdvSrch;
            _searchByKw = AppSettings.SearckByKw;
            // With keyword search on, the placeholder invites a text search; otherwise it asks for
            // a code.
            SearchProduitPlaceHolder = _searchByKw ? TitleSearchVerb : SearchByCode;
            Items.CollectionChanged += Items_CollectionChanged;
            _userManager = dependencyAg.UserManager;


            // Filters start as a fresh object, so GetWhereArray can read them before the filter
            // page has ever been opened.
            Filters = new DetInvFilters();
        }

        
       
        public DetInvFilters Filters { get => _filters; set => SetProperty(ref _filters, value); }
        /// <summary>
        /// Each listed line is loaded with its product and its inventory.
        /// </summary>
        protected override Expression<Func<InventaireDetail, object>>[] GetIncludes()
        {
            return new Expression<Func<InventaireDetail, object>>[]
            {
                d => d.Produit,
                inv => inv.Inventaire
            };
        }
        /// <summary>
        /// Takes the predicates built by the current filters and appends one that keeps only lines
        /// belonging to m_inv.
        /// </summary>
        protected override IList<Expression<Func<InventaireDetail, bool>>> GetWhereArray()
        {
            var wh = Filters.GetWhereFiltersArray();

            wh.Add(e => e.Inventaire.Id == m_inv.Id);

            return wh;
        }

        /// <summary>
        /// Passes the current filters object under the DetInv context key.
        /// </summary>
        public override async void DisplayFilers()
        {
            await NavigationService.NavigateAsync(Pages.FiltersPage,
                             new NavigationParameters { { $"{FilterContext.DetInv}", Filters } });
        }

        protected void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// An IdParam above zero is required: the inventory is loaded, made current in the data
        /// service and the title is set. A missing or non-positive id only shows a toast and
        /// returns before IsDisplayPmp is set and before base.Initialize runs.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(IdParam))
            {
                var id = (int)parameters[IdParam];
                if (id <= 0)
                {
                    _notifUserService.DisplayToast(DataTitle, DataMustBeGtZero);
                    return;
                }
                else
                {
                    m_inv = _invDataService.GetById<Inventaire>(id);
                    _invDataService.SetCurrentInv(m_inv.Id);
                    HandleTitle();
                }

            }
            else
            {
                _notifUserService.DisplayToast(DataTitle, DataCannotBeNull);
                return;
            }
            // Whether PMP is shown follows the user's access to PermShowPmp, computed once each
            // time Initialize succeeds.
            IsDisplayPmp = _userManager.CanAccess(PermShowPmp, false);

            base.Initialize(parameters);
        }
        /// <summary>
        /// A sent inventory gets the info prefix, any other the detail prefix; e.g. an unsent
        /// inventory labelled A is titled DetailInventaireTitle + " &gt; A".
        /// </summary>
        private void HandleTitle()
        {
            if (m_inv is null)
                return;
            Title = m_inv.IsSent ? Constants.InfosTitle + " > " + m_inv.Label : Constants.DetailInventaireTitle + " > " + m_inv.Label;
        }
        /// <summary>
        /// Runs the import on a thread-pool task while the loading indicator is shown; the using
        /// block disposes the indicator when the method leaves. A failed result shows its messages
        /// and returns false; a successful one still shows any messages it carries and returns
        /// true, which makes CollectData reload.
        /// </summary>
        private async Task<bool> ImportDataLocal(InvImportParam data)
        {
            using (_notifUserService.DisplayLoading(Importing))
            {
                var result = await Task.Run(async () => await _invDataService.ImportProds(data, data.OptQte));
                if (result.Success == false)
                {
                    await _notifUserService.DisplayDialogAsync(DataTitle, result.GetAllMessagesFormatted());
                    return false;
                }
                else if (result.HasMsg())
                    await _notifUserService.DisplayDialogAsync(DataTitle, result.GetAllMessagesFormatted());

                return true;
            }
        }


        /// <summary>
        /// Only the first key found among OptQteParam, QteParam, SelectedEntityIdParam,
        /// BarcodeParam, EntityDataParam and DataParam is handled, in that order; the filters key
        /// is checked afterwards either way. An empty parameter set returns right after the base
        /// call.
        /// </summary>
        protected override async void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);
            if (!parameters.Any())
                return;
            if (parameters.ContainsKey(OptQteParam))
            {
                // The option popup returns only the option, so the product comes from
                // m_keywordProduitId, stored by QuickAdd before the popup was opened.
                HandleAddProdAction(m_keywordProduitId, (int)parameters[OptQteParam]);
            }
            else if (parameters.ContainsKey(QteParam))
                UpdateQteAfterAddInDialog((double)parameters[QteParam]);
            else if (parameters.ContainsKey(SelectedEntityIdParam))
            {
                await QuickAdd((int)parameters[SelectedEntityIdParam]);

            } else if (parameters.ContainsKey(BarcodeParam))
            {
                var code = (string)parameters[BarcodeParam];
                QuickAdd(code);

            } else if (parameters.ContainsKey(EntityDataParam))
            {
                 var data = (InventaireDetail)parameters[EntityDataParam];
                if (data is null)
                {
                    _notifUserService.DisplayToast(DataTitle, DataCannotBeNull);
                    return;
                }
                // A line coming back from the edit page updates the existing line for its product
                // when there is one; otherwise it is added as a new line, but only after
                // CheckExistence allows it and the licence check passes.
                if (_invDataService.GetDetailByProduitId(data.Produit.Id) is not null)
                {
                    if (_invDataService.Update(data))
                        Load();
                }
                else
                {
                    // A failed CheckExistence carries the existing line in Data, and
                    // HandleItemAlreadyExist reports its inventory label and quantity instead of
                    // adding.
                    var result = _invDataService.CheckExistence(data.Produit.Id);
                    if (result.Success == false)
                    {
                        HandleItemAlreadyExist((InventaireDetail)result.Data);
                        return;
                    }
                    if (await HandleImportItemAsync(data) && true)
                        Load();
                }
              
               
            } else if (parameters.ContainsKey(DataParam))
            {
                // Import parameters arriving under DataParam are imported, and the list reloads
                // only when ImportDataLocal returns true.
                var data = (InvImportParam)parameters[DataParam];
                bool res = await ImportDataLocal(data);
                if (res)
                    Load();
            }

            // The filter page returns its filters under the inventory-detail filter context's
            // name, the key that the filter page uses.
            var key = $"{FilterContext.DetInv}";
            if (parameters.ContainsKey(key))
            {
                Filters = (DetInvFilters)parameters[key];
                ReloadData();
            }

        }

        private void ReloadData()
        {
            this.Load();
        }

        /// <summary>
        /// Tells the user where the product already has a line; e.g. an inventory labelled Main
        /// with Qte 3 fills ItemExistAnotherInv with "Main (3)". The dialogs are started without
        /// being awaited.
        /// </summary>
        private void HandleItemAlreadyExist(InventaireDetail data)
        {
            if(data is null)
            {
                NotifUserService.DisplayDialogAsync(DataTitle, DataCannotBeNull);
                return;
            }
            string dec = $"{data.Inventaire.Label} ({data.Qte})";
            string msg = string.Format(ItemExistAnotherInv, dec);
            NotifUserService.DisplayDialogAsync(DetailInventaireTitle, msg);
        }

        #region QUICK ADD
        /// <summary>
        /// opt is cast to QteOption. Any value other than QoAdd or QoOverwrite leaves res false, so
        /// nothing is saved or reloaded.
        /// </summary>
        private void HandleAddProdAction(int id, int opt)
        {
            // CollectData passes m_keywordProduitId as id, so a stored id of zero or below stops
            // here before any lookup.
            if (m_keywordProduitId <= 0)
                return;
            var item = _invDataService.GetDetailByProduitId(id);
            if (item is null)
            {
                _notifUserService.DisplayToast(DataTitle, DataCannotBeNull);
                return;
            }
            bool res = false;
            switch ((Core.Helpers.Constants.QteOption)opt)
            {
                case Core.Helpers.Constants.QteOption.QoAdd:
                    {
                        // Add raises the quantity by one and Overwrite resets it to one; e.g. a
                        // quantity of 4 becomes 5 or 1.
                        item.Qte += 1;
                        res = true;
                        break;
                    }
                case Core.Helpers.Constants.QteOption.QoOverwrite:
                    {
                        item.Qte = 1;
                        res = true;
                        break;
                    }
            }

            if (!res)
                return;

            _invDataService.Update(item);
            Load();
        }
        /// <summary>
        /// Path taken when neither setting is on: the existing line's quantity goes up by one and
        /// the list reloads only if the update succeeds. A product without a line in the inventory
        /// does nothing.
        /// </summary>
        private void HandleAddProdAction(int id)
        {
            var item = _invDataService.GetDetailByProduitId(id);
            if (item is null)
                return;
            item.Qte += 1;
            if (_invDataService.Update(item))
                Load();
        }

        /// <summary>
        /// Clears the keyword, then branches on whether the product already has a line here. An
        /// existing line goes to the edit page, the option popup or a plus-one, by settings. A new
        /// product must pass CheckExistence, is built by ReturnInitViewData, then either opens in
        /// the edit page or is added directly through the licence check.
        /// </summary>
        private async Task QuickAdd(int id)
        {
            Keyword = string.Empty;
            var item = _invDataService.GetDetailByProduitId(id);
            if (item is not null)
            {
                if (alwaysShowEditPage)
                    EditItem(item);
                else if (alwaysAddMode)
                {
                    m_keywordProduitId = id;
                    AskAddProdOption();
                }
                else 
                    HandleAddProdAction(id);
                return;
            }
             var result = _invDataService.CheckExistence(id);
            if(result.Success == false)
            {
                HandleItemAlreadyExist((InventaireDetail)result.Data);
                return;
            }
            var data = ReturnInitViewData(id);
            if (data is null)
                return;
            if (alwaysShowEditPage)
            {
                // The edit page receives the new line with quantity 0 instead of the default 1.
                data.Qte = 0;
                EditItem(data);
                return;
            }
            if (await HandleImportItemAsync(data))
                Load();
        }

        /// <summary>
        /// A code without a value is ignored; otherwise the code becomes the keyword and goes
        /// through the same lookup as a typed keyword.
        /// </summary>
        private void QuickAdd(string kw)
        {
            if (!kw.HasValue())
                return;
            Keyword = kw;
            QuickAdd();
        }

        /// <summary>
        /// Runs the parameterless QuickAdd, which searches with the current Keyword.
        /// </summary>
        public DelegateCommand QuickAddCommand => _QuickAddCommand ??= new(QuickAdd);

        public async void QuickAdd()
        {
            // The keyword is looked up by code; several matches open the product finder, whose
            // choice comes back as SelectedEntityIdParam.
            var result = _produitDataService.FindOneByCodes(Keyword, out var produit, out _);
            if (result.Success && produit != null)
                await QuickAdd(produit.Id);
            else if (result.MessagesContains(IdSearchMultipleItemsFound))
                await NavigationService.NavigateAsync(Pages.ProduitFinderPage, new NavigationParameters { { FinderKeywordParam, Keyword } });
            else
                _notifUserService.DisplayToast(DataTitle, result.GetAllMessagesFormatted());
        }

        private async void AskAddProdOption()
        {
            // The chosen option comes back as OptQteParam, handled in CollectData.
            await NavigationService.NavigateAsync(Pages.PopQteOptionPage, new NavigationParameters { { DataParam, AppSettings.InvQteOption } });
        }

        // The line edit page reads the line itself (EntityDataParam), not its id.
        protected override void EditItem(object obj)
        {
            // The command argument is used when it is a line; otherwise the selected entity is
            // edited, and anything else does nothing.
            if ((obj as InventaireDetail ?? SelectedEntity) is InventaireDetail item)
                EditItem(item);
        }

        private async void EditItem(InventaireDetail item)
        {
            await NavigationService.NavigateAsync(EditPageName,
                             new NavigationParameters { { EntityDataParam, item } });
        }
        #region Commands
        DelegateCommand _SelectProduitCommand;
        public DelegateCommand SelectProduitCommand => _SelectProduitCommand ?? (_SelectProduitCommand = new DelegateCommand(SelectProduit));

        private async void SelectProduit()
        {
            // Opens the finder without a keyword.
            await NavigationService.NavigateAsync(Pages.ProduitFinderPage);
        }
        DelegateCommand<object> _ChangeStateCommand;
        public DelegateCommand<object> ChangeStateCommand => _ChangeStateCommand ??= new(ChangeQteState);

        DelegateCommand _CancelAllQtesCommand;
        public DelegateCommand CancelAllQtesCommand => _CancelAllQtesCommand ??= new(CancelAllQtes);

        /// <summary>
        /// After confirmation the data service cancels all quantities, and the list reloads only if
        /// it reports success.
        /// </summary>
        private async void CancelAllQtes()
        {
            bool result = await _notifUserService.DisplayConfirmDialogAsync(CancelTitle, CancelMessage);
            if (result)
            {
                if (_invDataService.CancelAllQtes())
                    this.Load();
            }
        }

        DelegateCommand _BarcodeSearchCommand;
        public DelegateCommand BarcodeSearchCommand => _BarcodeSearchCommand ?? (_BarcodeSearchCommand = new DelegateCommand(BarcodeSearch));
        #endregion Commands
        /// <summary>
        /// Only a Granted camera status lets the scanner open; any other status shows the
        /// permission dialog and returns false.
        /// </summary>
        private async Task<bool> ReadyToOpenScann()
        {
            if ((await _permissionService.CheckStatus(PermissionEnum.Camera)) != PermissionStatus.Granted)
            {
                await _notifUserService.DisplayDialogAsync(Permissions, CameraPermissions);
                return false;
            }
            return true;
        }

        private async void BarcodeSearch()
        {
            bool res = await ReadyToOpenScann();
            if (!res) { return; }
            // The scanned code comes back as BarcodeParam; CollectData passes it to QuickAdd.
            await NavigationService.NavigateAsync(Pages.PopScanPage);
        }
        /// <summary>
        /// Falls back to the selected entity when the argument is not a line; with neither, no
        /// confirmation is asked. After confirmation the state changes by line id and the list
        /// reloads on success.
        /// </summary>
        private async void ChangeQteState(object obj)
        {
            var item = obj as InventaireDetail;
            if (item is null)
            {
                if (SelectedEntity is not null)
                    item = SelectedEntity;
            }
            if (item is not null)
            {
                bool result = await _notifUserService.DisplayConfirmDialogAsync(CancelTitle, ChangeStateSelItem);
                if (result)
                {
                    if (_invDataService.ChangeState(item.Id))
                        this.Load();
                }
            }
        }
        #endregion

        #region COS
        DelegateCommand _AskForImportParamCommand;
        public DelegateCommand AskForImportParamCommand => _AskForImportParamCommand ??= new(AskForImportParam);

        private async void AskForImportParam()
        {
            await NavigationService.NavigateAsync(Pages.PopInventaireImportParamsPage);
        }
        DelegateCommand<object> _ShowQtePadCommand;
        public DelegateCommand<object> ShowQtePadCommand => _ShowQtePadCommand ??= new(ShowQtePad);
        private async void ShowQtePad(object p)
        {
            if (p is not InventaireDetail data)
                return;
            // The pad returns QteParam; CollectData applies it to this line.
            m_selectedItemNeedUpdQteInDetail = data.Id;
            await NavigationService.NavigateAsync(Pages.PopQtePad, new NavigationParameters { { QteParam, data.Qte } });
        }
        #endregion
        /// <summary>
        /// Builds an unsaved line for a product in m_inv: quantity 1, the product's current stock
        /// as QteInit, and the same cost in Prix and PrixInit. PriceToLoad 1 takes Dpa, any other
        /// value takes Pmp; e.g. Dpa 2.5 and Pmp 3 with setting 1 give a cost of 2.5. An unknown
        /// product id returns null and nothing is added.
        /// </summary>
        InventaireDetail ReturnInitViewData(int proId)
        {
            var pro = _invDataService.GetById<Produit>(proId);
            if (pro is null)
                return null;
            decimal cost;
            // if dpa active in config
            cost = AppSettings.PriceToLoad == 1 ? pro.Dpa : pro.Pmp;

            return new InventaireDetail()
            {
                    Inventaire = m_inv,
                    Produit = pro,
                    Qte = 1,
                    Prix = cost,
                    PrixInit = cost,
                    QteInit = pro.Qte
            };
        }

        /// <summary>
        /// Every new line added from this page goes through the licence check for the Inv context.
        /// A refusal shows a toast and adds nothing.
        /// </summary>
        private async Task<bool> HandleImportItemAsync(InventaireDetail item)
        {
            var res = await _licenseManager.CanAccess(Constants.Context.Inv);
            if (!res.Success)
            {
                NotifUserService.DisplayToast(LicenseTitle, res.GetAllMessagesFormatted());
                return false;
            }

            // The add counts as a success only when the data service returns a value above zero.
            return _invDataService.Add(item) > 0;

        }

        bool m_acceptDecimalQte;
        DelegateCommand _QuickAddCommand;
        /// <summary>
        /// Product id kept between QuickAdd opening the option popup and CollectData receiving
        /// OptQteParam.
        /// </summary>
        int m_keywordProduitId;
        /// <summary>
        /// Line id waiting for the quantity pad's result, set by ShowQtePad.
        /// </summary>
        int m_selectedItemNeedUpdQteInDetail;

        /// <summary>
        /// The pad value replaces the quantity rather than adding to it; e.g. a value of 7 on a
        /// line with quantity 3 leaves 7. Without a pending line id the value is ignored.
        /// </summary>
        private void UpdateQteAfterAddInDialog(double v)
        {
            if (m_selectedItemNeedUpdQteInDetail <= 0)
                return;
            var ent = _invDataService.GetById<InventaireDetail>(m_selectedItemNeedUpdQteInDetail);
            if (ent is null) { return; }
            ent.Qte = v;
            if (_invDataService.Update(ent))
                Load();
            // Cleared after the update attempt, so a later QteParam without a new pad request is
            // ignored; it stays set when the line was not found.
            m_selectedItemNeedUpdQteInDetail = -1;
        }

        /// <summary>
        /// After confirmation deletes every line of m_inv directly through DataService, reloading
        /// only when at least one row was removed.
        /// </summary>
        protected override async void DeleteAllItems()
        {
            if (await AskForDeleteAll())
            {
                if (DataService.Delete<InventaireDetail>(e => e.Inventaire.Id == m_inv.Id) > 0)
                    Load();
            }
        }
        bool _IsDisplayPmp;
        public bool IsDisplayPmp
        {
            get => _IsDisplayPmp;
            set => SetProperty(ref _IsDisplayPmp, value);
        }
    }
}
