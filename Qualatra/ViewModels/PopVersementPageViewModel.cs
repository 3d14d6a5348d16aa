/*
 * Lets the user edit a versement amount and returns it to the calling page. Initialize takes the
 * starting amount and a net value from the navigation parameters. OnOkCommand stays disabled until
 * the amount is positive and differs from the starting one. CopyNetCommand fills the amount with
 * the net value.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Timers;
using System.Windows.Input;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
namespace Qualatra.ViewModels
{
    public class PopVersementPageViewModel : NavigationViewModel
    {

        #region Fields

        decimal initVersement;
        decimal net;
        decimal versement;

        #endregion

        #region Properties

        public decimal Versement
        {
            get => versement;
            set
            {
                SetProperty(ref versement, value);
                // Re-evaluates CanOnOk so the OK action is enabled or disabled as the amount is
                // edited.
                OnOkCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion


        #region Constractor
        public PopVersementPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {

        }
        #endregion
        #region ICommand
        protected override void Initialize(INavigationParameters parameters)
        {

            // Null or empty parameters throw; either key may still be missing, which leaves its
            // value at 0.
            if (parameters?.Any() != true) throw new ArgumentNullException(null, Constants.DataCannotBeNull);

            if (parameters.ContainsKey(Constants.VersementParam)) {Versement = (decimal)parameters[Constants.VersementParam]; initVersement = Versement; }

            if (parameters.ContainsKey(Constants.NetParam)) { net = (decimal)parameters[Constants.NetParam]; }
        }


        /// <summary>
        /// A zero or negative amount is always rejected; a positive one must also differ from
        /// initVersement by at least Constants.Epsilon.
        /// </summary>
        public bool CanOnOk() => Versement > 0 && Math.Abs(initVersement - Versement) >= Constants.Epsilon;



        DelegateCommand onOkCommand;
        public DelegateCommand OnOkCommand => onOkCommand ??= new DelegateCommand(OnOk, CanOnOk);


        protected async void OnOk()
        {
            var param = new NavigationParameters()
            {
                {Constants.VersementParam, Versement }
            };
            await NavigationService.GoBackAsync(param);
        }


        DelegateCommand copyNetCommand;
        /// <summary>
        /// Goes through the Versement setter, so OK is re-evaluated; when no net value was passed,
        /// this sets 0 and disables OK.
        /// </summary>
        public DelegateCommand CopyNetCommand => copyNetCommand ??= new DelegateCommand(() => Versement = net);



        #endregion



    }
}
