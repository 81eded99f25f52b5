// Stand-in for the ZXing.Net.Mobile.Forms package, which no registry here serves. There is no camera:
// the host hands the scanner view its frames, and the view decodes them with the ZXing.Net package.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Camera view that reports each barcode it decodes while it scans and analyzes.
    /// </summary>
    public class ZXingScannerView : View
    {
        readonly BarcodeReaderGeneric _reader = new BarcodeReaderGeneric();

        public event Action<Result> OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        /// <summary>
        /// The camera has no torch off a device.
        /// </summary>
        public bool HasTorch => false;

        public bool IsTorchOn { get; set; }

        /// <summary>
        /// A frame from the camera; ignored unless the view scans and analyzes.
        /// </summary>
        public void AnalyzeFrame(LuminanceSource frame)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return;
            }
            Result result = _reader.Decode(frame);
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
        }
    }

    /// <summary>
    /// Overlay drawn above the scanner view, with an optional flash button.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public bool ShowFlashButton { get; set; }

        public event EventHandler FlashButtonClicked;
    }
}
