// Stand-in for ZXing.Mobile.MobileBarcodeScanningOptions, and for ZXing.Mobile.ScanningOptions as the app names it
// (the frame-analysis settings it gives ZXingScannerPage.ZXingScanResolution).
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }

    public class ScanningOptions
    {
        public int DelayBetweenAnalyzingFrames { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public bool TryHarder { get; set; }
    }
}
