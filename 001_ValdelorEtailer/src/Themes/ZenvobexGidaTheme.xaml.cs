/*
 * Resource dictionary whose entries come from its companion XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvobexGidaTheme : ResourceDictionary
    {
        public ZenvobexGidaTheme()
        {
            // Fills the dictionary from XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
