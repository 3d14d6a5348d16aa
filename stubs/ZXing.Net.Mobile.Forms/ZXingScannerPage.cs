// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerPage: a page holding the scanner view and its overlay; it scans while shown.
// The ZXingDefaultOverlay*/ZXingScanResolution members are named as the app calls them.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        readonly ZXingScannerView _scanner;
        readonly ZXingDefaultOverlay _overlay = new ZXingDefaultOverlay();

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            _scanner = new ZXingScannerView { Options = options ?? new MobileBarcodeScanningOptions() };
            // Here results come only through the view's RaiseScanResult, never from live camera
            // frames as in the library.
            _scanner.OnScanResult += r => OnScanResult?.Invoke(r);
            Content = new Grid { Children = { _scanner, _overlay } };
        }

        public event ScanResultDelegate OnScanResult;

        public ZXingScannerView Scanner => _scanner;
        public bool IsScanning { get => _scanner.IsScanning; set => _scanner.IsScanning = value; }
        public bool ZXingDefaultOverlayShowFlashButton { get => _overlay.ShowFlashButton; set => _overlay.ShowFlashButton = value; }
        public string ZXingDefaultOverlayTopText { get => _overlay.TopText; set => _overlay.TopText = value; }
        public string ZXingDefaultOverlayBottomText { get => _overlay.BottomText; set => _overlay.BottomText = value; }
        public ScanningOptions ZXingScanResolution { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
