namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// The SDK's pinch-and-pan container under the namespace ImageViewerPage.xaml names.
    /// </summary>
    public class PinchToZoomContainer : Valdelor.NotificationSDK.Helpers.PinchToZoomContainer
    {
    }
}
