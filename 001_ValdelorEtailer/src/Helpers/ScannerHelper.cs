/*
 * Runs camera barcode scanning for a page. StartBarcodeScan checks the camera permission and
 * requests it if needed. Once permission is granted, StartBarcodeScanGranted subscribes to
 * "ScannedBarcode" messages from XingReaderPage and then pushes that page modally. Each code that
 * arrives is raised through BarcodeScannedHandler as ScannerEventArgs. The continuously flag
 * decides whether listening ends after the first code or goes on. The Scandit handlers here stop
 * the shared ScanditService picker and detach their scan handler.
 */
using Valdelor.Etailer.Services;
using Scandit.BarcodePicker.Unified;
using Scandit.BarcodePicker.Unified.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class ScannerHelper
    {
        private bool continuously;

        INavigation navigation;
        ContentPage CurrentPage;

        /// <summary>
        /// Subscribers receive ScannerEventArgs typed as EventArgs and must cast it to read
        /// RecognizedCode.
        /// </summary>
        public event EventHandler BarcodeScannedHandler;

        public class ScannerEventArgs : EventArgs
        {
            public string RecognizedCode { get; set; }
        }

        protected virtual void OnBarcodeScanned(EventArgs e)
        {
            BarcodeScannedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// The default of false means single-scan mode.
        /// </summary>
        public ScannerHelper(ContentPage contentPage, INavigation navigation, bool continuously = false)
        {
            CurrentPage = contentPage;
            this.navigation = navigation;
            this.continuously = continuously;
        }



        /// <summary>
        /// In single-scan mode the picker is stopped and this handler is detached before the event
        /// is raised, so no second code gets through. The code passed on is the Data of the last
        /// newly recognized code, or null if there is none.
        /// </summary>
        private async void BarcodePickerOnDidScan(ScanSession session)
        {
            if (!continuously)
            {
                await ScanditService.BarcodePicker.StopScanningAsync();
                ScanditService.BarcodePicker.DidScan -= BarcodePickerOnDidScan;
            }

            OnBarcodeScanned(new ScannerEventArgs
            {
                RecognizedCode = session.NewlyRecognizedCodes.LastOrDefault()?.Data
            });
        }

        private async Task StartScanditScanning()
        {
            await ScanditService.BarcodePicker.StartScanningAsync(false);
        }

        /// <summary>
        /// Subscribes with this instance as subscriber. In single-scan mode, or when an empty or
        /// null value arrives, it unsubscribes, and empty values are never raised. It must run
        /// before the reader page is pushed, or an early message could be missed.
        /// </summary>
        private async void HandleCamButton()
        {
            MessagingCenter.Subscribe<Views.Etailer.XingReaderPage, string>(this, "ScannedBarcode", (sender, arg) =>
            {
                if(!continuously || string.IsNullOrEmpty(arg))
                {
                    MessagingCenter.Unsubscribe<Views.Etailer.XingReaderPage, string>(this, "ScannedBarcode");
                }
                
                if (!string.IsNullOrEmpty(arg))
                {
                    OnBarcodeScanned(new ScannerEventArgs
                    {
                        RecognizedCode = arg
                    });
                }
            });
        }

        /// <summary>
        /// On iOS, the first denial only sets keyAskManualCameraPermission. Every later denial,
        /// when that flag is already true, offers to open Settings. Android shows an error toast
        /// instead, and other platforms do nothing. An exception also sets the flag, so the next
        /// iOS denial offers Settings.
        /// </summary>
        private async void CheckPermission()
        {
            try
            {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

                if (status != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera);

                    var status1 = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();

                    if (status1 == PermissionStatus.Granted)
                    {
                        // Waits half a second after a new grant before opening the scanner.
                        await Task.Delay(500);
                        StartBarcodeScanGranted();
                    }
                    else
                    {
                        switch (Device.RuntimePlatform)
                        {
                            case Device.iOS:
                                if (Utils.GetBoolPreferences(Constants.keyAskManualCameraPermission))
                                {
                                    AskToGoCameraSettings();
                                }
                                await Utils.SaveBoolPreferences(Constants.keyAskManualCameraPermission, true);
                                break;
                            case Device.Android:
                                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseCamera"), ToastNotificationType.Error);
                                break;
                        }
                    }
                }
                else
                {
                    StartBarcodeScanGranted();
                }
            }
            catch (Exception ex)
            {
                await Utils.SaveBoolPreferences(Constants.keyAskManualCameraPermission, true);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseCamera"), ToastNotificationType.Error);
            }
        }

        /// <summary>
        /// On iOS, the "app-settings:" URI opens this app's page in the Settings app. If the user
        /// declines, the same error toast as a denial is shown.
        /// </summary>
        public async void AskToGoCameraSettings()
        {
            var answer = await CurrentPage.DisplayAlert(LocalizationHelper.GetString("ApplicationPermisions"), LocalizationHelper.GetString("AllowToUseCameraFromSettings"), LocalizationHelper.GetString("Allow"), LocalizationHelper.GetString("Cancel"));
            if (answer)
            {
                Device.OpenUri(new Uri("app-settings:"));
            }
            else
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseCamera"), ToastNotificationType.Error);
            }
        }

        /// <summary>
        /// CheckPermission is async void and is not awaited, so this call returns as soon as the
        /// permission check yields.
        /// </summary>
        public async void StartBarcodeScan()
        {
            CheckPermission();
        }

        public async void StartBarcodeScanGranted()
        {
            HandleCamButton();

            await navigation.PushModalAsync(new Views.Etailer.XingReaderPage("ScannedBarcode", continuously));

        }

        /// <summary>
        /// Acts only in continuous mode, and only when the stop reason equals the enum's default
        /// value. Single-scan mode has already detached its handler on the first scan.
        /// </summary>
        private async void BarcodePicker_DidStop(DidStopReason reason)
        {
            if (continuously)
            {
                if (reason.Equals(default(DidStopReason)))
                {
                    await ScanditService.BarcodePicker.StopScanningAsync();
                    ScanditService.BarcodePicker.DidScan -= BarcodePickerOnDidScan;
                }
            }
        }
    }
}
