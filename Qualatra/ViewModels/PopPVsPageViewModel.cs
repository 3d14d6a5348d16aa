/*
 * Shows the five sale prices of one product in a popup and returns the one the user picks to the
 * previous page. Initialize reads the product id from the navigation parameters, and FillPrices
 * loads the product and builds one PriceInfos entry per price. SelectPriceCommand receives the
 * tapped entry and navigates back with it as a parameter.
 */
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class PopPVsPageViewModel : NavigationViewModel
    {
        private readonly IDataService _dataService;

        public PopPVsPageViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            _dataService = dependencyAg.DataService;
            Title = Constants.ChoosePrice;
        }
        private ICommand _selectPriceCommand;

        public ICommand SelectPriceCommand =>
            _selectPriceCommand ?? (_selectPriceCommand = new DelegateCommand<object>(OnSelectClick, CanAddLine));

        protected override void CollectData(Prism.Navigation.INavigationParameters parameters)
        {
            parameters.Any();
        }

        protected override void Initialize(Prism.Navigation.INavigationParameters parameters)
        {
             
            if (parameters.ContainsKey(Constants.ProduitIdParam) == false)
            {
                // Opening the popup without a product id fails here, before anything is loaded.
                throw new ArgumentNullException(null, Constants.DataCannotBeNull);
            }

            // A direct cast, so the parameter must hold a boxed int; any other type throws
            // InvalidCastException.
            var produitId = (int)parameters[Constants.ProduitIdParam];
            FillPrices(produitId);
        }


        private ObservableCollection<PriceInfos> _prices;

        public ObservableCollection<PriceInfos> Prices
        {
            get => _prices;
            set => SetProperty(ref _prices, value);
        }


        void FillPrices(int produitId)
        {
            var produit = _dataService.GetById<Core.Entities.Produit>(produitId);
             
            // Entry order and TarifIdx follow the PrixVente number, so picking the third row
            // returns TarifIdx 3 with PrixVente3. Null label constants become empty strings.
            Prices = new ObservableCollection<PriceInfos>()
            {
                new PriceInfos(){Label = Constants.PV1??"", Price = produit.PrixVente1, TarifIdx = 1},
                new PriceInfos(){Label =Constants.PV2??"", Price = produit.PrixVente2, TarifIdx = 2},
                new PriceInfos(){Label = Constants.PV3??"", Price = produit.PrixVente3,TarifIdx = 3},
                new PriceInfos(){Label = Constants.PV4??"", Price = produit.PrixVente4,TarifIdx = 4},
                new PriceInfos(){Label = Constants.PV5??"", Price = produit.PrixVente5,TarifIdx = 5}
            };
        }

        /// <summary>
        /// The command is always enabled; OnSelectClick does the filtering of the argument.
        /// </summary>
        private bool CanAddLine(object arg) => true;
        private void OnSelectClick(object obj)
        {
             
            // The view passes the tapped item as object, and anything that is not a PriceInfos is
            // silently ignored.
            var p = obj as PriceInfos;
            if (p == null)
            {
                return;
            }
            Utils.ThrowIfNullOrEmpty(p, nameof(p));
            var navigationParameters = new NavigationParameters
            {
                {Constants.DataParam,p},
            };
            // The chosen entry goes back under DataParam, and the calling page reads it from its
            // navigation parameters.
            NavigationService.GoBackAsync(navigationParameters);
        }
    }



    /// <summary>
    ///     Information about produit prices
    /// </summary>
    public class PriceInfos
    {
        public string Label { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// 1-based price tier number matching the PrixVente field the price came from, from 1 to 5.
        /// </summary>
        public int TarifIdx { get; set; }

        /// <summary>
        ///     Text to display in Select DropDown
        /// </summary>
        /// <returns></returns>
        public override string ToString() => $@"{Label} : {Price:N2}";
    }
}
