/*
 * Code-behind for a StackLayout whose content comes from XAML compiled at build time and loaded in
 * the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SodexoCardDisplayView : StackLayout
    {
        public SodexoCardDisplayView()
        
        {
            // Named XAML elements stay null until this returns, so any setup code must follow it.
            InitializeComponent();
        }
    }
}
