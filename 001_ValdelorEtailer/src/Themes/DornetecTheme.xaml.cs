/*
 * Code-behind for a Xamarin.Forms resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;


namespace Valdelor.Etailer.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DornetecTheme : ResourceDictionary
    {
        public DornetecTheme()
        {
            // Loads the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
