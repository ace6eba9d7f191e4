// Stands in for Xamarin.CommunityToolkit's toast: the host shows the text the Shown event carries.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; } = new MessageOptions();
        public Color BackgroundColor { get; set; } = Color.Default;
        public Thickness CornerRadius { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
    }

    public class MessageOptions
    {
        public string Message { get; set; }
        public Color Foreground { get; set; } = Color.Default;
        public Font Font { get; set; } = Font.Default;
        public Thickness Padding { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ToastExtensions
    {
        // Raised with the toast's text for the host's screen.
        public static event Action<string> Shown;

        public static Task DisplayToastAsync(this VisualElement element, ToastOptions options)
        {
            Shown?.Invoke(options.MessageOptions?.Message);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        // Nothing to set up on this machine.
        public static void Init() { }
    }
}

// Namespaces the app imports without using a member of them.
namespace Xamarin.CommunityToolkit.Effects { class Namespace { } }
namespace Xamarin.CommunityToolkit.ObjectModel { class Namespace { } }
