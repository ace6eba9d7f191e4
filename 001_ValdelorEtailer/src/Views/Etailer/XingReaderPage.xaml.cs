/*
 * Shows a camera barcode scanner limited to six formats. It hands back either what the camera
 * reads or text typed into a manual entry field, through MessagingCenter under the key given at
 * construction. In single-shot mode the first result stops the camera, sends the text and pops the
 * modal page. In continuous mode every result is sent and the page stays open. Abort always sends
 * an empty string under the same key before closing.
 */
using System;
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class XingReaderPage : ContentPage
    {
        string scanKey;
        bool continuously;
        int counter;
        /// <summary>
        /// Set only in single-shot mode and never reset, so this page delivers at most one camera
        /// result even if more are already queued.
        /// </summary>
        bool scanHandled;
        public XingReaderPage(string _scanKey, bool _continuously)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            scanKey = _scanKey;
            continuously = _continuously;
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.QR_CODE);
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.DATA_MATRIX);
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.EAN_13);
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.CODE_39);
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.EAN_8);
            zxing.Options.PossibleFormats.Add(ZXing.BarcodeFormat.CODE_128);
        }

        async void Abort_Clicked(object sender, EventArgs e)
        {
            zxing.IsAnalyzing = false;
            zxing.IsScanning = false;
            // Sending an empty string lets a subscriber waiting on this key know the scan ended
            // without a value.
            MessagingCenter.Send<XingReaderPage, string>(this, scanKey, "");
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        async void ZXingScannerView_OnOnScanResult(ZXing.Result result)
        {
            // The scanner may raise results off the main thread, so the UI changes and navigation
            // are moved onto it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!continuously)
                {
                    // Results dispatched before analysis stopped reach this point after the first
                    // one and are dropped here.
                    if (scanHandled)
                        return;
                    scanHandled = true;
                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;
                }
                MessagingCenter.Send<XingReaderPage, string>(this, scanKey, result.Text);
                if (!continuously)
                {
                    await Navigation.PopModalAsync();
                }
            });
        }

        async void FlashButton_Clicked(object sender, EventArgs e)
        {
            zxing.IsTorchOn = !zxing.IsTorchOn;
        }

        async void ShowPopUpview_Clicked(object sender, EventArgs eventArgs)
        {
            // In single-shot mode analysis pauses while the popup is open, so a scan cannot close
            // the page behind it. It resumes when the popup closes.
            if (!continuously)
            {
                zxing.IsAnalyzing = false;
            }
            PopUpview.IsVisible = true;
        }

        async void PopUpviewClose_Clicked(object sender, EventArgs eventArgs)
        {
            if (!continuously)
            {
                zxing.IsAnalyzing = true;
            }
            PopUpview.IsVisible = false;
        }
        void EntryTextView_Completed(object sender, EventArgs e)
        {
            // The text is read before dispatch, and the same send-then-close path as a camera scan
            // follows.
            var s = ((Entry)sender).Text;

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!continuously)
                {
                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;
                }
                MessagingCenter.Send<XingReaderPage, string>(this, scanKey, s);
                if (!continuously)
                {
                    await Navigation.PopModalAsync();
                }
            });
        }

        void DoneButton_Clicked(object sender, EventArgs e)
        {
            // The Done button does the same as completing the entry, reading the field by name.
            var s = EntryTextView.Text;

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!continuously)
                {
                    zxing.IsAnalyzing = false;
                    zxing.IsScanning = false;
                }
                MessagingCenter.Send<XingReaderPage, string>(this, scanKey, s);
                if (!continuously)
                {
                    await Navigation.PopModalAsync();
                }
            });
        }
    }
}
