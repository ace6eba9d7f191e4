// Stands in for Rg.Plugins.Popup: popup pages are shown as modal pages on the current navigation.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// No animation runs here; the value is only stored.
        /// </summary>
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage));
        public ScaleAnimation Animation { get => (ScaleAnimation)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();
        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);
        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);

        class ModalPopupNavigation : IPopupNavigation
        {
            /// <summary>
            /// Pushed popups share ModalStack with ordinary modal pages, so PopAsync works only
            /// while a popup is on top, whereas the plugin keeps a popup stack of its own.
            /// </summary>
            static INavigation Navigation => Application.Current.MainPage.Navigation;
            public Task PushAsync(PopupPage page, bool animate = true) => Navigation.PushModalAsync(page, animate);
            public Task PopAsync(bool animate = true) => Navigation.ModalStack.LastOrDefault() is PopupPage
                ? Navigation.PopModalAsync(animate) : throw new InvalidOperationException("No popup page is open.");
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
    }
}
