/*
 * A XAML resource dictionary whose markup is compiled at build time and loaded on construction.
 */
using static Valdelor.Etailer.Services.Constants;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenraliaTheme : ResourceDictionary
    {
        public ZenraliaTheme()
        {
            // Adds the resources declared in the paired XAML to this dictionary.
            InitializeComponent();
        }
    }
}
