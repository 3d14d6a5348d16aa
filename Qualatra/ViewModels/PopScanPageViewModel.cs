using Prism.Commands;
using Prism.Navigation;

using System;

using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

using Xamarin.Forms;

using ZXing;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// The pop scan page view moler.
    /// </summary>
    /// <seealso cref="Qualatra.Infrastructure.ViewModels.NavigationViewModel" />
    public class PopScanPageViewModel : NavigationViewModel
    {
        #region Fields

        private Result scanResult;
        /// <summary>
        /// Both flags start true so the scanner begins reading as soon as the page opens.
        /// </summary>
        private bool isAnalyzing = true;
        private bool isScanning = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the scan result.
        /// </summary>
        /// <value>
        /// The scan result.
        /// </value>
        public Result ScanResult
        {
            get => scanResult; set => scanResult = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is analyzing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is analyzing; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnalyzing
        {
            get => isAnalyzing; set => SetProperty(ref isAnalyzing, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is scanning.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is scanning; otherwise, <c>false</c>.
        /// </value>
        public bool IsScanning
        {
            get => isScanning; set => SetProperty(ref isScanning, value);
        }

        /// <summary>
        /// Gets or sets the do scan command.
        /// </summary>
        /// <value>
        /// The do scan command.
        /// </value>
        public DelegateCommand DoScanCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopScanPageViewModel"/> class.
        /// </summary>
        /// <param name="dependencyAg">The dependency ag.</param>
        public PopScanPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.CodeScan;
            DoScanCommand = new DelegateCommand(OnDoScanCommand);
        }

        #endregion

        private void OnDoScanCommand()
        {
            // Runs on the main thread because it changes scanner state and navigates, and both
            // must happen on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Analysis and scanning are stopped before leaving so the scanner does not keep
                // reporting results while the page closes.
                IsAnalyzing = false;
                IsScanning = false;

                NavigationParameters navigationParameters = new NavigationParameters();
                // Reads ScanResult.Text without a null check, so this command relies on ScanResult
                // having been set by a scan before it runs.
                navigationParameters.Add(Constants.BarcodeParam, ScanResult.Text);
                await NavigationService.GoBackAsync(navigationParameters);
            });
        }
    }
}
