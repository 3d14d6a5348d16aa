// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerView: the camera is a device, so this is a plain view whose result arrives
// through RaiseScanResult (what the camera renderer calls); a result in a format outside Options.PossibleFormats is not reported.
// When scanning starts, the "camera" sees the image file named by QUALATRA_SCAN, read with the served ZXing.Net.
using System;
using System.IO;
using System.Windows.Input;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
            propertyChanged: (b, o, n) => { if ((bool)n) Device.BeginInvokeOnMainThread(((ZXingScannerView)b).ScanImageFile); });
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView));
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; }
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public Result Result { get => (Result)GetValue(ResultProperty); set => SetValue(ResultProperty, value); }
        public ICommand ScanResultCommand { get => (ICommand)GetValue(ScanResultCommandProperty); set => SetValue(ScanResultCommandProperty, value); }

        private void ScanImageFile()
        {
            var path = Environment.GetEnvironmentVariable("QUALATRA_SCAN");
            // The file is decoded once each time scanning starts; the library keeps analysing
            // camera frames until scanning stops.
            if (!IsScanning || string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            using var image = SixLabors.ImageSharp.Image.Load<L8>(path);
            var pixels = new byte[image.Width * image.Height];
            image.CopyPixelDataTo(pixels);
            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = true;
            var result = reader.Decode(new PlanarYUVLuminanceSource(pixels, image.Width, image.Height, 0, 0, image.Width, image.Height, false));
            if (result != null) RaiseScanResult(result);
        }

        /// <summary>
        /// IsAnalyzing is not checked, so a result is raised even while it is false, unlike the
        /// library view, which stops decoding then.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            var formats = Options?.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(result.BarcodeFormat))
                return;
            Result = result;
            OnScanResult?.Invoke(result);
            if (ScanResultCommand?.CanExecute(result) == true)
                ScanResultCommand.Execute(result);
        }
    }
}
