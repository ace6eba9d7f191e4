/*
 * A resource dictionary compiled from its paired XAML, filled with that markup's resources when
 * constructed.
 */
using Valdelor.Etailer.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeltatoTheme : ResourceDictionary
    {
        public BeltatoTheme()
        {
            // Without this call the dictionary holds none of its XAML-declared resources.
            InitializeComponent();
        }
    }
}
