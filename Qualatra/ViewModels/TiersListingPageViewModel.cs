/*
 * Lists Tiers records page by page and starts the actions a user can take on them: add, delete,
 * call, locate, transactions, pieces, visits and balance calculations. Each load goes through
 * GetItems, which copies Keyword, the current Filters predicates and paging into one shared
 * search-parameter object before querying the data service. Most commands check permissions or the
 * licence, then open a popup or page. What a popup sends back comes through CollectData, which
 * routes it by key to the matching navigation, search or reload. The piece-type flow needs an
 * order: QuickAddPiece records its caller first, and CollectData reads that record when a
 * PieceTypeId comes back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Xamarin.Forms;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Entities;
using Prism.Services;
using Prism.Commands;
using Qualatra.Core.Services;
using Xamarin.Essentials;
using Qualatra.Core.Helpers;
using Qualatra.Core.Extensions;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Security;
using Prism.Navigation;
using Qualatra.Core.Entities.Filters;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Interfaces;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Supplies the page names, query predicates and commands for the Tiers list. The ListViewModel
    /// base drives loading through Load, tracks SelectedEntity and calls the overridden DeleteItem,
    /// CollectData and RaiseCanExecuteChanges.
    /// </summary>
    public class TiersListingPageViewModel : ListViewModel<Tiers>
    {
        private string _searchPlaceHolder;
        private string _keywords;
        /// <summary>
        /// Records which command opened the piece-type popup, so CollectData knows whether a
        /// returned piece type goes to the piece editor or the default creation page.
        /// </summary>
        private SrcPieceTypeCall _pieceTypeParams;
        /// <summary>
        /// One instance for the view model's lifetime. GetItems overwrites it on every load, so the
        /// filtered balance calculation later reuses the keyword, predicates, skip and limit set by
        /// the most recent load.
        /// </summary>
        private readonly TiersSearchParams _tiersSearchParams;

        private readonly ICommunicationService _communication;
        private readonly ILicenseManager _licenseManager;
        private readonly IPermissionService _permissionService;
        private readonly IUserManagerService _userManagerService;
        private readonly ISituationService _situationService;
        private readonly ITiersDataServiceEx _dataService;
        private TiersFilters _filters;

        private DelegateCommand _addNewTiersCommand;
        private DelegateCommand _createPieceCommand;
        private DelegateCommand _barcodeCommand;
        private DelegateCommand _phoneCallCommand;
        private DelegateCommand _createTransactCommand;
        private DelegateCommand _updateListCommand;
        private DelegateCommand _quickAddCommand;
        private DelegateCommand _gotoTiersLocationCmd;
        private DelegateCommand<string> _calcSituationCommand;
        private DelegateCommand _createVisiteCommand;
        private DelegateCommand _searchCommand;

        /// <summary>
        /// The licence, permission and user services come from the dependency aggregate, and the
        /// rest are injected directly. Filters start as a fresh TiersFilters, and the search
        /// placeholder follows the SearckByKw setting.
        /// </summary>
        public TiersListingPageViewModel(IDependencyAg dependencyAg,
            ITiersDataServiceEx tiersDataService,
            ICommunicationService communication,
            ISituationService situationService)
            : base(dependencyAg)
        {
            _licenseManager = dependencyAg.LicenseManager;
            _communication = communication;
            _permissionService = dependencyAg.PermissionService;
            _userManagerService = dependencyAg.UserManager;
            _situationService = situationService;
            _dataService = tiersDataService;

            Title = Constants.TitleTiers;
            Filters = new TiersFilters();
            _tiersSearchParams = new TiersSearchParams();

            //Update searchbarDefault
            SearchPlaceHolder = AppSettings.SearckByKw ? Constants.TitleSearchVerb : Constants.SearchByCode;
        }

        /// <summary>
        /// Adding and editing share one page. SetNavByTypeTiers also opens it, with the chosen
        /// tiers type.
        /// </summary>
        protected override string AddPageName => Pages.TiersEditPage;

        protected override string EditPageName => Pages.TiersEditPage;
        protected override string ShowPageName => Pages.TiersShowPage;
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Tiers;

        public string SearchPlaceHolder { get => _searchPlaceHolder; set => SetProperty(ref _searchPlaceHolder, value); }
        /// <summary>
        /// GetItems reads this on every load. SetTiersByBarcode overwrites it with a scanned value.
        /// </summary>
        public string Keyword { get => _keywords; set => SetProperty(ref _keywords, value); }

        /// <summary>Runs the search bar's keyword (GetItems reads Keyword).</summary>
        public DelegateCommand SearchCommand => _searchCommand ??= new DelegateCommand(Load);

        #region Commands
        /// <summary>
        /// Two gates run in order: the user permission, then the licence for the Tiers context. If
        /// either fails, the command stops without opening the type popup.
        /// </summary>
        public DelegateCommand AddNewTiersCommand => _addNewTiersCommand ??= new DelegateCommand(async () =>
        {
            if (!_userManagerService.CanAccess(Constants.PermAllowAddNewTiers, true))
                return;

            var access = await _licenseManager.CanAccess(Constants.Context.Tiers);
            if (!access.Success)
                return;

            ShowAddPage();
        });

        private async void ShowAddPage()
        {
            // The type popup returns TiersTypeId, which CollectData passes to the add page.
            await NavigationService.NavigateAsync(Pages.PopTypeTiersOptions, null, false, UseAnimation);
        }

        /// <summary>
        /// Goes through QuickAddPiece with the Piece source, so a piece type picked in the popup
        /// opens the piece editor.
        /// </summary>
        public DelegateCommand CreatePieceCommand => _createPieceCommand ??= new DelegateCommand(() =>
        {
            QuickAddPiece(SrcPieceTypeCall.Piece);
        });

        public DelegateCommand BarcodeSearchCommand => _barcodeCommand ??= new DelegateCommand(async () =>
        {
            // Any status other than Granted stops the scan before the scan popup opens.
            if (await _permissionService.CheckStatus(Constants.PermissionEnum.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                return;

            // The scanned value comes back through BarcodeParam into CollectData.
            await NavigationService.NavigateAsync(Pages.PopScanPage);
        });

        /// <summary>
        /// Without a selection the command does nothing. An empty phone number gets a toast, and a
        /// failed call shows every message from its result.
        /// </summary>
        public DelegateCommand MakePhoneCallCommand => _phoneCallCommand ??= new DelegateCommand(() =>
        {
            if (SelectedEntity == null) return;
            if (!SelectedEntity.Tel.HasValue())
            {
                NotifUserService.DisplayToast(Constants.DataTitle, Constants.TelNotDefined);
                return;
            }

            else
            {
                OperationResults results = _communication.MakePhoneCall(SelectedEntity.Tel);
                if (!results.Success)
                {
                    NotifUserService.DisplayToast(Constants.DataTitle, results.GetAllMessagesFormatted());
                }
            }

        });

        /// <summary>
        /// A Tiers passed as obj wins over SelectedEntity. If both are null, both flags stay false
        /// and the base delete runs.
        /// </summary>
        protected override void DeleteItem(object obj)
        {
            bool hasOrigin = false;
            bool isSent = false;
            var tiers = obj as Tiers;
            if (tiers != null)
            {
                hasOrigin = tiers.OriginId > 0;
                isSent = tiers.IsSent;
            }
            else if (SelectedEntity != null)
            {
                hasOrigin = SelectedEntity.OriginId > 0;
                isSent = SelectedEntity.IsSent;
            }

            // Both checks use the same permission, but only sent records get this toast. For
            // example, an unsent record with OriginId 5 and no permission returns at the next
            // check without a toast of its own.
            if (isSent && !_userManagerService.CanAccess(Constants.PermAllowRemoveSynchTiers, true))
            {
                NotifUserService.DisplayToast(Constants.TitleDelete, Constants.CannotRemoveSychedEnttz);
                return;
            }

            if (hasOrigin && !_userManagerService.CanAccess(Constants.PermAllowRemoveSynchTiers, true))
                return;

            base.DeleteItem(obj);
        }

        public DelegateCommand CreateTransactCommand => _createTransactCommand ??= new DelegateCommand(async () =>
        {
            // The dialog is awaited, so the command finishes only after the user closes it.
            if (SelectedEntity == null)
            {
                await NotifUserService.DisplayDialogAsync(Constants.DataTitle, Constants.ChooseTiers);
                return;
            }

            // Type 2 creates a receipt (Enc), type 1 a payment (Dec), and type 3 lets the user pick the
            // type in a popup. Any other type value does nothing, and no message is shown.
            switch (SelectedEntity.Type)
            {
                case (int)Constants.TiersTypeEnum.Clis:
                    GotoTransact(TransactType.Enc);
                    break;
                case (int)Constants.TiersTypeEnum.Frns:
                    GotoTransact(TransactType.Dec);
                    break;
                case (int)Constants.TiersTypeEnum.ClisFrns:
                    ShowTransactionTypePopup();
                    break;
            }
        });

        /// <summary>
        /// The navigation is not awaited. The chosen type returns as TransactTypeId into
        /// CollectData, which then calls GotoTransact.
        /// </summary>
        private void ShowTransactionTypePopup()
        {
            NavigationService.NavigateAsync(Pages.PopTypeTransactionPage, null, false, UseAnimation);
        }
        
        /// <summary>
        /// The list reloads only after UpdateListTiers completes, so the new data is shown.
        /// </summary>
        public DelegateCommand UpdateTiersListCommand => _updateListCommand ??= new DelegateCommand(async () =>
        {
            await SynchService.UpdateListTiers();
            Load();
        });
        #endregion

        #region QueryLoading

        protected override IList<Expression<Func<Tiers, bool>>> GetWhereArray() => Filters.GetWhereFiltersArray();

        /// <summary>
        /// Builds, as an expression tree, the same test as x =&gt; !x.IsSent &amp;&amp;
        /// (x.Positioned || x.IsDirty). It is added to the filter predicates, so synchronization
        /// picks only unsent records that are positioned or modified and still match the filters.
        /// </summary>
        protected override IList<Expression<Func<Tiers, bool>>> GetSynchFilterPredicate()
        {
            var predicates = GetWhereArray();
            var x = Expression.Parameter(typeof(Tiers), typeof(Tiers).Name);
            predicates.Add(Expression.Lambda<Func<Tiers, bool>>(
                Expression.AndAlso(Expression.Not(Expression.Property(x, typeof(Tiers).GetProperty(nameof(Tiers.IsSent)))),
                    Expression.OrElse(Expression.Property(x, typeof(Tiers).GetProperty(nameof(Tiers.Positioned))),
                    Expression.Property(x, typeof(Tiers).GetProperty(nameof(Tiers.IsDirty))))),
                x
            ));

            return predicates;
        }

        /// <summary>
        /// start is the number of records to skip, and each call asks for at most PageSize records.
        /// With a page size of 20, start 40 returns records 41 to 60 of the sorted, filtered
        /// result.
        /// </summary>
        protected override IEnumerable<Tiers> GetItems(int start = 0)
        {
            _tiersSearchParams.SearchKeywords = Keyword;
            _tiersSearchParams.Skip = start;
            _tiersSearchParams.Limit = Constants.PageSize;
            _tiersSearchParams.Predicates = GetWhereArray();
            return _dataService.GetTiers(_tiersSearchParams, OrderBy(), GetSortOrder());
        }

        /// <summary>
        /// The popup's piece type defaults to QuickAddCreatePieceDefType from the settings.
        /// </summary>
        public DelegateCommand ShowQuickAddPageCommand => _quickAddCommand ??= new DelegateCommand(async () =>
        {
            await NavigationService.NavigateAsync(Pages.QuickAddPage, new NavigationParameters { { Constants.TypePieceParam, AppSettings.QuickAddCreatePieceDefType } });
        });

        public override async void DisplayFilers()
        {
            // The current Filters object goes out under the Tiers filter context's name.
            // CollectData looks for the same key when the filter page returns.
            _ = await NavigationService.NavigateAsync(Pages.FiltersPage, new NavigationParameters { { $"{FilterContext.Tiers}", Filters } }, false, UseAnimation);
        }

        #endregion

        /// <summary>
        /// Sends the id under TiersIdParam to the default creation page. CollectData calls this
        /// with the piece type id returned by the popup.
        /// </summary>
        private async Task GotoTiersAction(int id)
        {
            NavigationParameters navigationParameters = new() { { Constants.TiersIdParam, id } };
            await NavigationService.NavigateAsync(Pages.DefaultCreationPage, navigationParameters);

        }

        private async Task GotoCreatePiece(int pieceTypeId)
        {
            NavigationParameters navigationParameters = new() { { Constants.TypePieceParam, pieceTypeId } };
            await NavigationService.NavigateAsync(Pages.PieceEditPage, navigationParameters);
        }

        /// <summary>
        /// The base handler runs first. Only the first match among TiersTypeId, PieceTypeId and
        /// BarcodeParam is handled, in that order. The final branch can handle both a transaction
        /// type and filters in one call. Each cast assumes the sender stored that exact type, and
        /// any other type throws InvalidCastException.
        /// </summary>
        protected override async void CollectData(INavigationParameters parameters)
        {
                base.CollectData(parameters);
                if (parameters.Any())
                {

                    if (parameters.ContainsKey(Constants.TiersTypeId))
                    {
                        var typeId = (int)parameters[Constants.TiersTypeId];
                        SetNavByTypeTiers(typeId);
                    }
                    else if (parameters.ContainsKey(Constants.PieceTypeId))
                    {
                        var pieceTypeId = (int)parameters[Constants.PieceTypeId];
                        // If neither source was recorded, the returned piece type is ignored.
                        if (_pieceTypeParams == SrcPieceTypeCall.Piece)
                        {
                            await GotoCreatePiece(pieceTypeId);
                        }
                        else if (_pieceTypeParams == SrcPieceTypeCall.QuickAdd)
                        {
                            await GotoTiersAction(pieceTypeId);
                        }
                    }
                    else if (parameters.ContainsKey(Constants.BarcodeParam))
                    {
                        var bar = (string)parameters[Constants.BarcodeParam];
                        SetTiersByBarcode(bar);
                    }
                    else
                    {
                        if (parameters.ContainsKey(Constants.TransactTypeId))
                        {
                            var transType = (TransactType)parameters[Constants.TransactTypeId];
                            GotoTransact(transType);
                        }

                        // The filter key is the Tiers filter context's name, the key the filter page
                        // uses when it returns.
                        var keyFilter = $"{FilterContext.Tiers}";
                        if (parameters.ContainsKey(keyFilter))
                        {
                            // Replacing Filters changes what GetWhereArray returns, so Load
                            // queries with the new predicates.
                            Filters = (TiersFilters)parameters[keyFilter];
                            Load();
                        }
                    }

                }
            }
        public TiersFilters Filters { get => _filters; set => SetProperty(ref _filters, value); }
    

        /// <summary>
        /// async void, so callers cannot await it. The source is recorded only when navigation to
        /// the popup reports success, and a failed navigation leaves the previous value in place.
        /// </summary>
        private async void QuickAddPiece(SrcPieceTypeCall src)
        {
            INavigationResult result = await NavigationService.NavigateAsync(Pages.PopTypePieceOptions);
            if (result.Success)
            {
                _pieceTypeParams = src;
            }
        }

        /// <summary>
        /// Opens the add/edit page in add mode with the type picked in the popup.
        /// </summary>
        private async void SetNavByTypeTiers(int typeId)
        {
            NavigationParameters navigationParameters = new() { { Constants.TiersTypeId, typeId } };
            await NavigationService.NavigateAsync(AddPageName, navigationParameters);
        }

        /// <summary>
        /// A null or empty scan changes nothing. Otherwise the scanned value becomes the keyword
        /// and the list reloads with it.
        /// </summary>
        private void SetTiersByBarcode(string bar)
        {
            if (!bar.HasValue())
                return;

            Keyword = bar;
            Load();
        }

        /// <summary>
        /// The command is enabled only while a record is selected. RaiseCanExecuteChanges below
        /// re-evaluates this.
        /// </summary>
        public DelegateCommand GotoTiersLocationCommand => _gotoTiersLocationCmd ??= new DelegateCommand(
            GotoTiersLocation,
            () => SelectedEntity != null);

        /// <summary>
        /// Without this call, the location button would keep its old enabled state after the
        /// selection changes.
        /// </summary>
        protected override void RaiseCanExecuteChanges()
        {
            base.RaiseCanExecuteChanges();
            GotoTiersLocationCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Public, so it checks the selection again instead of relying on the command's can-execute
        /// test.
        /// </summary>
        public async void GotoTiersLocation()
        {
            if (SelectedEntity == null)
                return;
            // A failed map request shows all its messages in a dialog rather than a toast.
            var ok = await MapUtils.GotoTiersLocation(SelectedEntity.Latitude, SelectedEntity.Longitude, SelectedEntity.Nom);
            if (!ok.Success)
            {
               await NotifUserService.DisplayDialogAsync(Constants.TitleMap, ok.GetAllMessagesFormatted());
            }
        }

        /// <summary>
        /// The editor receives the receipt or payment type under TransactTypeId.
        /// </summary>
        private async void GotoTransact(TransactType transType)
        {
            NavigationParameters navigationParameters = new() { { Constants.TransactTypeId, transType } };
            await NavigationService.NavigateAsync(Pages.TransactionEditPage, navigationParameters);
        }

        /// <summary>
        /// Three source strings are handled: all records, the selected record (only when one
        /// exists) and the current filter. Any other value does nothing.
        /// </summary>
        public DelegateCommand<string> CalcSituationCommand => _calcSituationCommand ??= new DelegateCommand<string>(async (source) =>
        {
            switch (source)
            {
                case Constants.SrcPieceAll:
                    await _situationService.SituationCalcAll();
                    break;
                case Constants.SrcPieceSelected:
                    if (SelectedEntity != null)
                    {
                        await _situationService.SituationCalc(SelectedEntity.Id);
                    }
                    break;
                case Constants.SrcPieceAllFilter:
                    // Reuses _tiersSearchParams, so the ids come from the query GetItems last
                    // prepared. An empty id list skips the calculation.
                    var query = _dataService.GetTiers(_tiersSearchParams).Select(x => x.Id).ToList();
                    if (query.Any())
                        await _situationService.SituationCalc(query);
                    break;
                default:
                    break;
            }
        });

        /// <summary>
        /// CanCreateVisite always returns true, so the command stays enabled even without a
        /// selection.
        /// </summary>
        public DelegateCommand CreateVisiteCommand => _createVisiteCommand ??= new DelegateCommand(
            CreateVisite, CanCreateVisite);
        public bool CanCreateVisite()
        {
            return true;
        }


        private void CreateVisite()
        {
            GotoCreateUpdateVisiteAsync();
        }
        /// <summary>
        /// The tiers id is sent only when a record is selected. Without one, the journal opens
        /// without it.
        /// </summary>
        private async void GotoCreateUpdateVisiteAsync()
        {
            // The visits journal opens the editor for the customer (or asks for the visit type).
            NavigationParameters navigationParameters = new()
            {
                { Constants.ActionParam, "" }
            };

            if (SelectedEntity != null)
            {
                navigationParameters.Add(Constants.TiersIdParam, SelectedEntity.Id);
            }

            var result = await NavigationService.NavigateAsync(Pages.VisitesJournalPage, navigationParameters, false, UseAnimation);
            // The list reloads only when navigation reports success.
            if (result.Success)
            {
                Load();
            }
        }
    }
}
