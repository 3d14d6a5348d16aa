using System;
using System.Windows.Input;

using Prism.Commands;
using Prism.Navigation;

using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// The pop qte option page view model.
    /// </summary>
    /// <seealso cref="Qualatra.Infrastructure.ViewModels.NavigationViewModel" />
    public class PopQteOptionPageViewModel : NavigationViewModel
    {
        #region Fields

        private ICommand onOkCommand;
        private int optQteSelectedIndex;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the on ok command.
        /// </summary>
        /// <value>
        /// The on ok command.
        /// </value>
        public ICommand OnOkCommand
        {
            get => onOkCommand ?? (onOkCommand = new DelegateCommand(async () =>
            {
                // Sends back the current index as it stands, including -1 when the user confirmed
                // without picking an option.
                NavigationParameters navigationParameters = new NavigationParameters
                {
                    { Constants.OptQteParam, OptQteSelectedIndex }
                };

                // Closing the popup hands the index to the opening page through its navigation
                // parameters.
                await NavigationService.GoBackAsync(navigationParameters);
            }));
        }

        /// <summary>
        /// Gets or sets the index of the qte option selected.
        /// </summary>
        /// <value>
        /// The index of the qte option selected.
        /// </value>
        public int OptQteSelectedIndex { get => optQteSelectedIndex; set => SetProperty(ref optQteSelectedIndex, value); }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes with the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.ContainsKey(Constants.DataParam))
            {
                // The cast assumes the caller stored an int under DataParam; any other boxed type
                // throws InvalidCastException here.
                OptQteSelectedIndex = (int)parameters[Constants.DataParam];
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PopQteOptionPageViewModel"/> class.
        /// </summary>
        /// <param name="dependencyAg">The dependency ag.</param>
        public PopQteOptionPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            // Starts at -1 so that, when the caller passes no DataParam, the page opens with no
            // option selected rather than the first one.
            OptQteSelectedIndex = -1;
        }


    }
}
