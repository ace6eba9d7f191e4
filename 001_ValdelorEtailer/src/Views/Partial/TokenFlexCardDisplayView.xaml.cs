/*
 * A Xamarin.Forms StackLayout whose contents come from its XAML, compiled ahead and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TokenFlexCardDisplayView : StackLayout
    {
        public TokenFlexCardDisplayView()
        {
            // Builds the XAML-declared children; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
