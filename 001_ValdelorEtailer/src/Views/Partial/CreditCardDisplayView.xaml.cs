/*
 * Code-behind for a StackLayout whose layout comes from paired XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardDisplayView : StackLayout
    {
        public CreditCardDisplayView()
        {
            // Builds the children declared in the XAML; without it the layout stays empty.
            InitializeComponent();
        }
    }
}
