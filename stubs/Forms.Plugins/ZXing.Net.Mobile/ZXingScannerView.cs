// Stands in for ZXing.Net.Mobile.Forms: the scanner view gets what the camera read from the host (ScanResult); ZXing.Net serves Result and BarcodeFormat.
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        // Called by the host with what the camera read; delivered only while scanning and analyzing, in one of the wanted formats.
        public bool ScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing || Options.PossibleFormats.Count > 0 && !Options.PossibleFormats.Contains(result.BarcodeFormat)) return false;
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
