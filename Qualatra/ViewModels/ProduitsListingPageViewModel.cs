/*
 * Presents a paged, filterable, keyword-searchable list of products on top of the generic list
 * view model, and adds stock, sync, printing and permission-gated add/delete actions. GetItems
 * fills one shared search-parameter object with the keyword, paging offset and filter predicates,
 * and GetItemCount reuses that same object. CollectData handles values returned from pages this
 * view opens: the filter page, the barcode scanner and the print-parameter popup. CommandTypeId
 * records which print command opened the popup, so the returned parameters go to the matching
 * print method. Add and delete are blocked unless the user permission checks and, for add, the
 * license check pass.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Services;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class ProduitsListingPageViewModel : ListViewModel<Produit>
    {
        private readonly IStockService stockService;
        private readonly IPrintingService PrintingService;
        private readonly IPermissionService PermissionService;
        private readonly IUserManagerService UserManagerService;
        private readonly IProduitDataServiceEx produitService;
        private readonly ILicenseManager LicenseManager;

        public ProduitsListingPageViewModel(IDependencyAg dependencyAg,
                                            IProduitDataServiceEx produitService,
                                            IStockService stockService) : base(dependencyAg)
        {
            // Services
            this.stockService = stockService;
            // Printing, permission, user and license services come from the dependency aggregate,
            // while the stock and product data services are injected directly.
            PrintingService = dependencyAg.PrintingService;
            PermissionService = dependencyAg.PermissionService;
            UserManagerService = dependencyAg.UserManager;
            this.produitService = produitService;
            LicenseManager = dependencyAg.LicenseManager;
            Title = Constants.TitleStock;
        }

        protected override string AddPageName => Pages.ProduitEditPage;

        protected override string EditPageName => Pages.ProduitEditPage;

        protected override string ShowPageName => Pages.ProduitInfosPage;

        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Produits;

        #region Properties

        /// <summary>
        /// Created in ExtraInit and reused by both GetItems and GetItemCount, so it is null until
        /// ExtraInit has run.
        /// </summary>
        private ProduitSearchParams searchParams;

        private string keyword;
        public string Keyword
        {
            get => keyword;
            set
            {
                SetProperty(ref keyword, value);
            }
        }

        private string searchPlaceHolder;
        public string SearchPlaceHolder
        {
            get => searchPlaceHolder;
            set
            {
                SetProperty(ref searchPlaceHolder, value);
            }
        }

        /// <summary>
        /// -1 means no pending print, 0 a label print and 1 a barcode print; a print command sets
        /// it just before opening the print popup and CollectData reads it when that popup returns.
        /// </summary>
        private int CommandTypeId = -1;

        protected override void ExtraInit()
        {
            IsDisplayPmp = UserManagerService.CanAccess(Constants.PermShowPmp, false);
            DisplayPvs = AppSettings.DisplayPvs;
            Filters = new ProduitFilters();
            searchParams = new ProduitSearchParams();
            // With keyword search enabled the placeholder shows the generic search text, otherwise
            // it asks for a code.
            SearchPlaceHolder = AppSettings.SearckByKw ? Constants.TitleSearchVerb : Constants.SearchByCode;
        }

        /// <summary>
        /// start is the number of rows to skip, so start = 40 skips 40 products and requests the
        /// next Constants.PageSize, ordered by the base class's OrderBy and sort order.
        /// </summary>
        protected override IEnumerable<Produit> GetItems(int start = 0)
        {
            searchParams.SearchKeywords = Keyword;
            searchParams.Skip = start;
            searchParams.Limit = Constants.PageSize;
            searchParams.Predicates = GetWhereArray();
            return produitService.GetProduits(searchParams,OrderBy(),GetSortOrder());
        }

        /// <summary>
        /// Counts with whatever searchParams last held, so keyword and predicates match the most
        /// recent GetItems call rather than any keyword typed since.
        /// </summary>
        protected override int GetItemCount() => produitService.Count(searchParams);

        protected override IList<Expression<Func<Produit, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFiltersArray();
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);
            // The base class still sees the parameters first; an empty or null set carries nothing
            // for this page.
            if (parameters == null || !parameters.Any()) return;

            // The key is the enum member's name as text, the same key DisplayFilers uses when
            // sending the filters out.
            var filterParams = $"{Constants.FilterContext.Produits}";
            if (parameters.ContainsKey(filterParams))
            {
                // Replaces the whole filter object with the one the filter page returns and
                // reloads; a value of another type makes the cast throw.
                Filters = (ProduitFilters)parameters[filterParams];
                ApplyFilters();
            }

            if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                var barCode = (string)parameters[Constants.BarcodeParam];
                HandleSearchByBarCode(barCode);
            }
            if (parameters.ContainsKey(Constants.PrintParams))
            {
                var printParameters = (PrintParams)parameters[Constants.PrintParams];
                // Any value other than 0 or 1 prints nothing; resetting to -1 afterwards stops a
                // later PrintParams return from triggering a second print without a new command.
                switch (CommandTypeId)
                {
                    case 0:
                        PrintLabel(printParameters.EntityId, printParameters);
                        break;
                    case 1:
                        PrintBarCode(printParameters.EntityId, printParameters);
                        break;
                }
                CommandTypeId = -1;
            }
        }

        private void ApplyFilters()
        {
            Load();
        }

        private void HandleSearchByBarCode(string barCode)
        {
            if (!barCode.HasValue(1)) return;
            Keyword = barCode;
            Load();
        }

        #endregion

        #region Commands

        private DelegateCommand searchItemCommand;
        // The search bar's return key reloads the list with the typed keyword.
        public DelegateCommand SearchItemCommand => searchItemCommand ??= new DelegateCommand(Load);

        private DelegateCommand barcodeSearchCommand;
        // The scanned code comes back as BarcodeParam, handled in CollectData.
        public DelegateCommand BarcodeSearchCommand => barcodeSearchCommand ??= new DelegateCommand(async () =>
            await NavigationService.NavigateAsync(Pages.PopScanPage, null, false, UseAnimation));

        /// <summary>
        /// The calculation runs on a worker thread while the loading indicator shows; disposing it
        /// hides the indicator before any result is shown. Success reloads the list and shows a
        /// toast, failure shows a dialog with all result messages.
        /// </summary>
        async void CalcStock()
        {
            OperationResults resultLoad;
            using (NotifUserService.DisplayLoading(Constants.Calculating))
            {
                resultLoad = await Task.Run(() => CalcStockInfos());
            }
            if (resultLoad.Success)
            {
                Load();
                NotifUserService.DisplayToast(Constants.TitleCalc, resultLoad.GetAllMessagesFormatted(), Constants.NotifType.NtSuccess);
            }
            else
            {
                await NotifUserService.DisplayDialogAsync(Constants.DataTitle, resultLoad.GetAllMessagesFormatted());
            }
        }

        private DelegateCommand calcStockCommand;
        public DelegateCommand CalcStockCommand => calcStockCommand ??= new DelegateCommand(CalcStock);

        private DelegateCommand<object> showInfosProduitsCommand;
        public DelegateCommand<object> ShowInfosProduitsCommand => showInfosProduitsCommand ??= new DelegateCommand<object>(async (imgObject) =>
        {
            await NavigationService.NavigateAsync(Pages.ProduitInfosPage, new NavigationParameters
            {
                { Constants.IdParam, ((Produit)imgObject).Id }
            });
        });

        /// <summary>
        /// Creation needs both a successful license check for the loading context and the
        /// stock-pieces permission. When either fails, or the result is unsuccessful, the user sees
        /// nothing beyond the loading indicator, which the finally block always hides.
        /// </summary>
        async void CreateDechargement()
        {
            try
            {
                NotifUserService.DisplayLoading(Constants.Processing);
                var isAuth = (await LicenseManager.CanAccess(Constants.Context.Chargement)).Success;
                if (isAuth && UserManagerService.CanAccess(Constants.PermCanCreateStockPieces))
                {
                    var resultLoad = produitService.CreateDechargement();
                    if (resultLoad.Success)
                    {
                        NotifUserService.DisplayToast(Constants.TitleInventaires, Constants.DechgSuccessfullyCreated, Constants.NotifType.NtSuccess);
                    }
                }
            }
            finally
            {
                NotifUserService.HideLoading();
            }
        }

        private DelegateCommand createDechargementCommand;
        public DelegateCommand CreateDechargementCommand => createDechargementCommand ??= new DelegateCommand(CreateDechargement);

        /// <summary>
        /// The sync is awaited first, so the reload shows the updated product list.
        /// </summary>
        async void UpdateProdList()
        {
            await SynchService.UpdateListProduits();
            Load();
        }

        private DelegateCommand updateProdListCommand;
        public DelegateCommand UpdateProdListCommand => updateProdListCommand ??= new DelegateCommand(UpdateProdList);

        async void SynchAllProdsPhoto()
        {
            var predicate = PredicateBuilder.True<Produit>();
            // Selects unsent products with a photo that are either local-only (OriginId 0) or
            // server-originated and locally modified. For example, OriginId 5 with IsDirty false is skipped.
            predicate = PredicateBuilder.And(predicate, e => e.Photo != null && !e.IsSent && (e.OriginId > 0 && e.IsDirty || e.OriginId == 0));
            // Only the ids are passed on, so the sync service loads the products itself.
            var ids = DataService.Get<Produit>(predicate, false).Select(e => e.Id).ToList();
            await SynchService.UploadPhotos(ids);
        }

        private DelegateCommand synchAllProdsPhotoCommand;
        public DelegateCommand SynchAllProdsPhotoCommand => synchAllProdsPhotoCommand ??= new DelegateCommand(SynchAllProdsPhoto);

        protected override IList<Expression<Func<Produit, bool>>> GetSynchFilterPredicate()
        {
            var predicatesList = base.GetSynchFilterPredicate();
            // Adds the same local-or-locally-modified condition used for photo upload, but without
            // the photo and IsSent checks.
            predicatesList.Add(e => e.OriginId > 0 && e.IsDirty || e.OriginId == 0);
            return predicatesList;
        }

        public ProduitFilters Filters { get => filters; set => SetProperty(ref filters, value); }
        private ProduitFilters filters;

        public override async void DisplayFilers()
        {
            // Cleared so that the filter page's return never starts a pending print.
            CommandTypeId = -1;
            await NavigationService.NavigateAsync(Pages.FiltersPage, new NavigationParameters
            {
                { $"{Constants.FilterContext.Produits}", Filters }
            });
        }

        public bool IsDisplayPmp { get => isDisplayPmp; set => SetProperty(ref isDisplayPmp, value); }
        private bool isDisplayPmp;

        public bool DisplayPvs { get => displayPvs; set => SetProperty(ref displayPvs, value); }
        private bool displayPvs;

        #endregion

        #region Produit Management

        #region Delete

        /// <summary>
        /// Origin and sent state come from the passed product, or else from the selected product;
        /// with neither, both keep their defaults of 0 and false.
        /// </summary>
        protected override async void DeleteItem(object obj)
        {
            var isSynched = false;
            var originId = 0;
            if (obj is Produit produitSys)
            {
                originId = produitSys.OriginId;
                isSynched = produitSys.IsSent;
            }
            else if (SelectedEntity != null)
            {
                originId = SelectedEntity.OriginId;
                isSynched = SelectedEntity.IsSent;
            }

            // A sent product needs the removal permission; without it the user gets a warning
            // toast and nothing is deleted.
            if (isSynched && !UserManagerService.CanAccess(Constants.PermAllowRemoveSynchEnttzFromQualatra, true))
            {
                NotifUserService.DisplayToast(Constants.TitleDelete, Constants.CannotRemoveSychedEnttz, Constants.NotifType.Warning);
                return;
            }

            // Only a server-originated product (OriginId > 0) with the permission reaches the base
            // delete. For example, a local product with OriginId 0 always ends at the unauthorized
            // dialog.
            if (originId > 0 && UserManagerService.CanAccess(Constants.PermAllowRemoveSynchEnttzFromQualatra, false))
            {
                base.DeleteItem(obj);
                return;
            }

            await NotifUserService.DisplayDialogAsync(Constants.TitleAuthoz, Constants.UnauthorizedAction);
        }

        #endregion

        #region New
        protected override async void AddItem()
        {
            // Check authorization first
            if (!UserManagerService.CanAccess(Constants.PermAllowAddNewProduit, true)) return;
            // The license check runs only after the permission check has passed.
            var isAuth = (await LicenseManager.CanAccess(Constants.Context.Prods)).Success;
            if (isAuth)
            {
                base.AddItem();
            }
        }

        private DelegateCommand printLabelCommand;
        /// <summary>
        /// CanExecute needs a selected product, and RaiseCanExecuteChanges re-evaluates it. The
        /// command records label mode and opens the print popup with the product id; printing
        /// happens later in CollectData.
        /// </summary>
        public DelegateCommand PrintLabelCommand => printLabelCommand ??= new DelegateCommand(async () =>
        {
            if (SelectedEntity is null)
            {
                return;
            }
            try
            {
                CommandTypeId = 0;
                await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, new NavigationParameters { { Constants.PrintContextParam, Constants.EnumPrintContext.Etalage }, { Constants.IdParam, SelectedEntity.Id } });
            }
            finally
            {
                NotifUserService.HideLoading();
            }
        }, () => SelectedEntity != null) ;

        void PrintLabel(int entityId, PrintParams printParams)
        {
            // Only failures are reported; a successful print shows no message.
            var result = PrintingService.PrintLabel(entityId, printParams);
            if (!result.Success)
            {
                NotifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted(), Constants.NotifType.Warning);
            }
        }

        private DelegateCommand printCodeBarreCommand;
        public DelegateCommand PrintCodeBarreCommand => printCodeBarreCommand ??= new DelegateCommand(async () =>
        {
            if (SelectedEntity is null)
            {
                return;
            }
            try
            {
                // Barcode mode, so CollectData sends the returned parameters to PrintBarCode.
                CommandTypeId = 1;
                await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, new NavigationParameters { { Constants.PrintContextParam, Constants.EnumPrintContext.BarCode }, { Constants.IdParam, SelectedEntity.Id } });
            }
            finally
            {
                NotifUserService.HideLoading();
            }
        }, () => SelectedEntity != null);

        void PrintBarCode(int entityId, PrintParams printParams)
        {
            // Failures are shown as a warning toast with all messages; success is silent.
            var result = PrintingService.PrintCodeBarre(entityId, printParams);
            if (!result.Success)
            {
                NotifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted(), Constants.NotifType.Warning);
            }
        }
        #endregion

        #endregion

        protected override void RaiseCanExecuteChanges()
        {
            // Both print commands depend on SelectedEntity, so their enabled state is refreshed
            // here along with the base commands.
            base.RaiseCanExecuteChanges();
            PrintCodeBarreCommand.RaiseCanExecuteChanged();
            PrintLabelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Synchronous call, which CalcStock runs through Task.Run to keep it off the UI thread.
        /// </summary>
        private OperationResults CalcStockInfos() => stockService.CalcStock();
    }
}
