// Stands in for Plugin.InputKit: only the global colours App sets; the pages use no InputKit control.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public static class SelectionView
    {
        public static GlobalSetting GlobalSetting { get; } = new GlobalSetting();
    }

    public class GlobalSetting
    {
        public Color BorderColor { get; set; }
        public Color TextColor { get; set; }
    }
}

// Namespaces the app imports without using a member of them.
namespace Plugin.InputKit { class Namespace { } }
namespace Plugin.InputKit.Shared.Utils { class Namespace { } }
