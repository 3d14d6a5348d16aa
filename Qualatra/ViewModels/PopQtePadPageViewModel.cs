using Prism.Commands;
using Prism.Navigation;

using System;
using System.Globalization;
using System.Linq;

using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// The qte pad page view moled.
    /// </summary>
    /// <seealso cref="Qualatra.Infrastructure.ViewModels.NavigationViewModel" />
    public class PopQtePadPageViewModel : NavigationViewModel
    {
        #region Fields

        private double DefaultQte;
        private bool isColisMode;
        private double qte;
        private double finalQte;
        private DelegateCommand onOkCommand;
        private DelegateCommand<string> setQteCommand;
        private DelegateCommand decrementQteCommand;
        private DelegateCommand incrementQteCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is colis mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is colis mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsColisMode { get => isColisMode; set => SetProperty(ref isColisMode, value); }

        /// <summary>
        /// Gets or sets the final qte.
        /// </summary>
        /// <value>
        /// The final qte.
        /// </value>
        public double FinalQte { get => finalQte; set => SetProperty(ref finalQte, value); }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopQtePadPageViewModel"/> class.
        /// </summary>
        /// <param name="dependencyAg">The dependency ag.</param>
        public PopQtePadPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes with the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void Initialize(INavigationParameters parameters)
        {
            if (!parameters.Any())
            {
                // An empty parameter set is refused outright, because the pad needs at least the
                // starting quantity or the mode from its caller.
                throw new ArgumentNullException(paramName: null, message: Constants.DataCannotBeNull);
            }

            if (parameters.ContainsKey(Constants.QteParam))
            {
                Qte = (double)parameters[Constants.QteParam];
                // Remembers the starting quantity so that OK stays disabled until the user changes
                // it.
                DefaultQte = Qte;
            }

            if (parameters.ContainsKey(Constants.IsModeColisParam))
            {
                IsColisMode = (bool)parameters[Constants.IsModeColisParam];
            }

            InitData();
        }

        /// <summary>
        /// Gets or sets the qte.
        /// </summary>
        /// <value>
        /// The qte.
        /// </value>
        public double Qte { get => qte; set { SetProperty(ref qte, value); OnOkCommand.RaiseCanExecuteChanged(); } }

        /// <summary>
        /// Determines whether this instance can on ok.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can on ok; otherwise, <c>false</c>.
        /// </returns>
        public bool CanOnOk()
        {
            // OK is enabled only for a non-negative quantity that differs from the starting one by
            // at least EpsilonDouble; a plain == on doubles would be too strict after repeated
            // additions.
            return Qte >= 0 && Math.Abs(DefaultQte - Qte) >= Constants.EpsilonDouble;
        }

        /// <summary>
        /// Gets the on ok command.
        /// </summary>
        /// <value>
        /// The on ok command.
        /// </value>
        public DelegateCommand OnOkCommand
        {
            // Qte's setter calls RaiseCanExecuteChanged on this command, so the command is created
            // lazily the first time Qte is set.
            get =>
                onOkCommand ?? (onOkCommand = new DelegateCommand(OnOk, CanOnOk));
        }

        /// <summary>
        /// Called when [ok].
        /// </summary>
        protected async void OnOk()
        {
            // CanOnOk allows a quantity of 0, but this check keeps 0 from being returned; pressing
            // OK at 0 leaves the popup open.
            if (Qte > 0)
            {
                NavigationParameters navigationParameters = new NavigationParameters
                {
                    { Constants.QteParam, Qte }
                };

                await NavigationService.GoBackAsync(navigationParameters);
            }
        }

        /// <summary>
        /// Inits the data.
        /// </summary>
        private void InitData()
        {
            // The title depends on IsColisMode, so it is set only after both parameters have been
            // read.
            Title = IsColisMode ? Constants.QteColis : Constants.Qte;
        }

        /// <summary>
        /// Sets the qte.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetQte(string value)
        {
            // Invariant culture is used so that a key value such as "0.5" parses the same way
            // whatever the device locale.
            bool isParsed = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double valDouble);

            if (!isParsed)
            {
                return;
            }

            // A negative key value acts as a reset to zero rather than a subtraction.
            if (valDouble < 0)
            {
                Qte = 0;
            }
            else
            {
                // Keypad values add to the current quantity instead of replacing it; for example,
                // pressing 10 and then 5 from 0 gives 15.
                Qte = Qte + valDouble;
            }
        }

        /// <summary>
        /// Increments the qte.
        /// </summary>
        private void IncrementQte()
        {
            Qte += 1;
        }

        /// <summary>
        /// Decrements the qte.
        /// </summary>
        private void DecrementQte()
        {
            // Decrement stops at 1, so this button never takes the quantity below 1; only the
            // negative key value can reset it to 0.
            if (Qte <= 1)
            {
                return;
            }
            Qte -= 1;
        }

        /// <summary>
        /// Gets the set qte command.
        /// </summary>
        /// <value>
        /// The set qte command.
        /// </value>
        public DelegateCommand<string> SetQteCommand
        {
            get =>
                setQteCommand ?? (setQteCommand = new DelegateCommand<string>(SetQte));
        }

        /// <summary>
        /// Gets the decrement qte command.
        /// </summary>
        /// <value>
        /// The decrement qte command.
        /// </value>
        public DelegateCommand DecrementQteCommand
        {
            get =>
                decrementQteCommand ?? (decrementQteCommand = new DelegateCommand(DecrementQte));
        }

        /// <summary>
        /// Gets the increment qte command.
        /// </summary>
        /// <value>
        /// The increment qte command.
        /// </value>
        public DelegateCommand IncrementQteCommand
        {
            get =>
                incrementQteCommand ?? (incrementQteCommand = new DelegateCommand(IncrementQte));
        }

        #endregion
    }
}
