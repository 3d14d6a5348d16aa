/*
 * Opens a barcode scanner from the product finder. The button handler builds a ZXing scanner page
 * limited to five barcode formats and pushes it modally. When a code is read, the page passes the
 * result to ScanResult and closes the scanner.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Prism.Navigation;
using Qualatra.Behaviors;
using Qualatra.Constants;
using Qualatra.Controls;
using Qualatra.Services;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitFinderPage : ListingBasePage
    {
        private void ScannerBtn_Clicked(object sender, EventArgs e)
        {
            // Only EAN-13, Codabar, Code 128, Code 39 and ITF codes are decoded; other symbologies
            // are not recognised.
            var t = new[]
                    {
                        ZXing.BarcodeFormat.EAN_13, ZXing.BarcodeFormat.CODABAR, ZXing.BarcodeFormat.CODE_128, ZXing.BarcodeFormat.CODE_39, ZXing.BarcodeFormat.ITF
                    };
            var op = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                PossibleFormats = t.ToList()
            };
            
            ScanPage = new ZXingScannerPage(op);
            
            ScanPage.ZXingDefaultOverlayShowFlashButton = true;
            ScanPage.BackgroundColor = Color.Black;
            ScanPage.Title = AppResource.ListeProduit;
            // Both delays are in milliseconds, so frames are analysed roughly every 12 seconds;
            // TryHarder trades speed for more thorough decoding.
            ScanPage.ZXingScanResolution = new ZXing.Mobile.ScanningOptions()
            {
                DelayBetweenAnalyzingFrames = 12000,
                DelayBetweenContinuousScans = 12000,
                 
                TryHarder=true,
            };
            ScanPage.ZXingDefaultOverlayTopText = AppResource.Scantesebar;
            ScanPage.ZXingDefaultOverlayBottomText = AppResource.Ametranquille;
            ScanPage.OnScanResult += (result) =>
            {
                // Results that arrive after the page has stopped scanning are dropped.
                if (!ScanPage.IsScanning)
                    return;


                void fScan() {
                    ScanResult?.Invoke(result);
                    _ = Navigation.PopModalAsync();
                }
            // The callback and modal pop are marshalled to the main thread, where navigation has
            // to run.
            Device.BeginInvokeOnMainThread(fScan);
            };
            // The push is not awaited, so Focus runs while the page is still being presented.
            Navigation.PushModalAsync(ScanPage);
            ScanPage.Focus();
        }
    }
}
