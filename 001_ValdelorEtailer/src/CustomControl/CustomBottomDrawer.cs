using System;
using Xamarin.Forms;

namespace Valdelor.Etailer.CustomControl
{
    /// <summary>
    /// A sheet at the bottom of its parent that is dragged up to ExpandedPercentage (0 to 1) of its
    /// height, or down again; IsExpanded follows the drag and moves the sheet when set.
    /// </summary>
    public class CustomBottomDrawer : Frame
    {
        public static readonly BindableProperty ExpandedPercentageProperty = BindableProperty.Create(nameof(ExpandedPercentage), typeof(double), typeof(CustomBottomDrawer), 0.5d,
            propertyChanged: (b, o, n) => ((CustomBottomDrawer)b).Move());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(CustomBottomDrawer), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CustomBottomDrawer)b).Move());

        private double startY;

        public CustomBottomDrawer()
        {
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        public double ExpandedPercentage { get => (double)GetValue(ExpandedPercentageProperty); set => SetValue(ExpandedPercentageProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    startY = TranslationY;
                    break;
                case GestureStatus.Running:
                    TranslationY = Math.Max(-Height * ExpandedPercentage, Math.Min(0, startY + e.TotalY));
                    break;
                case GestureStatus.Completed:
                    // Past half the way the sheet snaps open, otherwise it closes.
                    var expand = TranslationY < -Height * ExpandedPercentage / 2;
                    if (expand == IsExpanded)
                        Move();
                    IsExpanded = expand;
                    break;
            }
        }

        private void Move()
        {
            this.TranslateTo(TranslationX, IsExpanded ? -Height * ExpandedPercentage : 0, 250, Easing.SinOut);
        }
    }
}
