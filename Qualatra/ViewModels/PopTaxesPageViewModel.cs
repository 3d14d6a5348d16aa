using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// The pop taxes page view model.
    /// </summary>
    /// <seealso cref="Qualatra.Infrastructure.ViewModels.NavigationViewModel" />
    public class PopTaxesPageViewModel : NavigationViewModel
    {
        #region Fields

        private readonly IDataService dataService;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the select taxe command.
        /// </summary>
        /// <value>
        /// The select taxe command.
        /// </value>
        public ICommand SelectTaxeCommand
        {
            get =>
                selectTaxeCommand ?? (selectTaxeCommand = new DelegateCommand<object>(async param =>
                {
                    // Any parameter that is not a Taxe is ignored and the popup stays open.
                    if (param is Taxe taxe)
                    {
                        // Only the tax Id is returned; the calling page has to resolve the Taxe
                        // from it.
                        NavigationParameters navigationParameters = new NavigationParameters
                        {
                            { Constants.TaxeIdParam, taxe.Id }
                        };

                        await NavigationService.GoBackAsync(navigationParameters);
                    }
                }, CanSelectTaxeCommand));
        }

        /// <summary>
        /// Determines whether this instance [can select taxe command] the specified arg.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can select taxe command] the specified arg; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSelectTaxeCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Gets the taxes.
        /// </summary>
        /// <value>
        /// The taxes.
        /// </value>
        public ObservableCollection<Taxe> Taxes { get => taxes ?? (taxes = new ObservableCollection<Taxe>()); }

        private ICommand selectTaxeCommand;
        private ObservableCollection<Taxe> taxes;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopTaxesPageViewModel"/> class.
        /// </summary>
        /// <param name="dependencyAg">The dependency ag.</param>
        public PopTaxesPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            dataService = dependencyAg.DataService;
            Title = Constants.ChooseTaxe;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public override void Load()
        {
            LoadTaxes();
        }

        /// <summary>
        /// Loads the taxes.
        /// </summary>
        private void LoadTaxes()
        {
            // Clears the list first so that loading again replaces the taxes instead of adding
            // duplicates.
            Taxes.Clear();
            // The order of the taxes on screen is the order in which GetAll returns them.
            dataService.GetAll<Taxe>().ForEach((taxe) =>
            {
                Taxes.Add(taxe);
            });
        }

        #endregion
    }
}
