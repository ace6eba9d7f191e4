/*
 * Lets the user zoom the content with a pinch and pan it while zoomed, by setting the content's
 * Scale and TranslationX/Y. Both gesture handlers share xOffset and yOffset, which are saved only
 * on Completed, so each new gesture starts from where the last one left off. The anchor is the
 * top-left corner, so at scale s the translation is kept between -size*(s-1) and 0.
 */
using System;
using Valdelor.NotificationSDK.Extensions;
using Xamarin.Forms;

namespace Valdelor.NotificationSDK.Helpers
{
    /// <summary>
    /// Zooms its content with a pinch (never below 1) and pans it while zoomed, keeping it inside
    /// the container.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// currentScale carries the zoom from one update to the next; startScale is the content's
        /// scale at the moment the pinch began.
        /// </summary>
        double currentScale = 1, startScale = 1, xOffset, yOffset;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                // Anchoring at the top-left corner is what makes the translation bounds below
                // correct.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // Each update adds (e.Scale-1)*startScale to the zoom. For example, with
                // startScale 2 and e.Scale 1.1, the zoom grows by 0.2. It never drops below 1.
                currentScale = Math.Max(1, currentScale + (e.Scale - 1) * startScale);
                double originX = (e.ScaleOrigin.X - (Content.X + xOffset) / Width) * Width / (Content.Width * startScale);
                double originY = (e.ScaleOrigin.Y - (Content.Y + yOffset) / Height) * Height / (Content.Height * startScale);
                // The shift keeps the pinch point under the fingers and stays within
                // -Width*(scale-1) and 0. For example, at width 300 and scale 2, it stays within
                // -300 and 0.
                Content.TranslationX = (xOffset - originX * Content.Width * (currentScale - startScale)).Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = (yOffset - originY * Content.Height * (currentScale - startScale)).Clamp(-Content.Height * (currentScale - 1), 0);
                Content.Scale = currentScale;
            }
            else if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // At scale 1 or less there is nothing to pan, so the gesture is ignored.
            if (Content.Scale <= 1)
                return;
            if (e.StatusType == GestureStatus.Running)
            {
                // TotalX adds up from the start of the pan, so it is added to the saved offset and
                // not to the current translation.
                Content.TranslationX = (xOffset + e.TotalX).Clamp(-Content.Width * (Content.Scale - 1), 0);
                Content.TranslationY = (yOffset + e.TotalY).Clamp(-Content.Height * (Content.Scale - 1), 0);
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
