/*
 * Backs a product picker page: the base finder pages through products, and this view model
 * supplies the total count and each page by filling one shared ProduitSearchParams and querying
 * IProduitDataServiceEx. Filters go to the filters page as a navigation parameter under the
 * products filter-context key. When a navigation brings a value back under that key, CollectData
 * replaces Filters and reloads the list. Initialize sets IsDisplayPmp from a user permission
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.ViewModels
{
    public class ProduitFinderPageViewModel : EntityFinderBase<Produit>
    {
        private readonly IProduitDataServiceEx _produitDataService;
        private readonly INotifUserService _notifUserService;
        private readonly IUserManagerService _userManager;
        private ProduitFilters _filters;
        /// <summary>
        /// One instance is reused by every query, so GetItemCount counts with whatever keywords,
        /// skip, limit and predicates GetItems last stored here.
        /// </summary>
        private readonly ProduitSearchParams _produitSearchParams;
        private DelegateCommand _addProduitCommand;
        private DelegateCommand _clearfiltersCommand;
        private bool _isDisplayPmp;

        public ProduitFinderPageViewModel(IDependencyAg dependencyAg, IProduitDataServiceEx produitDataService) : base(dependencyAg)
        {
            _produitDataService = produitDataService;
            _notifUserService = dependencyAg.NotifUserService;
            _userManager = dependencyAg.UserManager;
            Title = Constants.ChooseProduct;
            _produitSearchParams = new ProduitSearchParams();
            Filters = new ProduitFilters();
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // IsDisplayPmp is true only when the user manager grants the permission key passed
            // here.
            IsDisplayPmp = _userManager.CanAccess("pmp.affect.select.produits", false);
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            // The key is the products filter context's name, the one DisplayFilers sends.
            var filtersContext = $"{Constants.FilterContext.Produits}";
            if (parameters.ContainsKey(filtersContext))
            {
                // Filters is replaced before the reload, so the GetWhereArray call inside GetItems
                // builds its predicates from the filters that came back.
                Filters = parameters[filtersContext] as ProduitFilters;
                LoadProduits();
            }
        }

        private void LoadProduits()
        {
            Load();
        }

        #region construct
        /// <summary>
        /// The predicates are read from the current Filters each time a page is fetched, so changes
        /// to the filters take effect on the next load.
        /// </summary>
        protected override IList<Expression<Func<Produit, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFiltersArray();
        }
        protected override string AddPageName => string.Empty;
        protected override string EditPageName => string.Empty;
        protected override string ShowPageName => string.Empty;
        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Produits;
        #endregion


        #region filtres

        public ProduitFilters Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value, nameof(Filters));
        }

        private static readonly ILoggerFacade LogService = new DebugLogger();

        /// <summary>
        /// The filters page gets the current Filters instance under the same key that CollectData
        /// checks. A failed navigation is only logged, with its message and, if present, its inner
        /// exception's message, both at high priority.
        /// </summary>
        public override async void DisplayFilers()
        {
            var navParam = new NavigationParameters();
            navParam.Add($"{Constants.FilterContext.Produits}", Filters);
            var result = await NavigationService.NavigateAsync(Pages.FiltersPage, navParam);

            if (result.Exception != null)
            {
                LogService.Log(result.Exception.Message, Category.Exception, Priority.High);
                if (result.Exception.InnerException != null)
                    LogService.Log(result.Exception.InnerException.Message, Category.Exception, Priority.High);
            }
        }

        #endregion

        #region needed methods
        protected override int GetItemCount() => _produitDataService.Count(_produitSearchParams);

        /// <summary>
        /// Keywords, offset, page size and predicates are written into the shared params before the
        /// query, with ordering from OrderBy and GetSortOrder. For example, start = 40 skips 40
        /// products and returns at most Constants.PageSize.
        /// </summary>
        protected override IEnumerable<Produit> GetItems(int start = 0)
        {
            _produitSearchParams.SearchKeywords = Keywords;
            _produitSearchParams.Skip = start;
            _produitSearchParams.Limit = Constants.PageSize;
            _produitSearchParams.Predicates = GetWhereArray();
            return _produitDataService.GetProduits(_produitSearchParams,
                OrderBy(), GetSortOrder());
        }


        private DelegateCommand _searchItemCommand;
        // The search bar's return key reloads the list with the typed keywords.
        public DelegateCommand SearchItemCommand => _searchItemCommand ??= new DelegateCommand(Load);

        /// <summary>
        /// The command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand AddProduitCommand =>
            _addProduitCommand ?? (_addProduitCommand = new DelegateCommand(AddProduit));

        /// <summary>
        /// Opens the product edit page without any navigation parameters.
        /// </summary>
        protected virtual async void AddProduit()
        {
            var result = await NavigationService.NavigateAsync(Pages.ProduitEditPage);
        }

        #endregion
        /// <summary>
        /// Raises change notification when set; Initialize sets it once from the permission check.
        /// </summary>
        public bool IsDisplayPmp
        {
            get => _isDisplayPmp;
            set => SetProperty(ref _isDisplayPmp, value, nameof(IsDisplayPmp));
        }
    }
}
