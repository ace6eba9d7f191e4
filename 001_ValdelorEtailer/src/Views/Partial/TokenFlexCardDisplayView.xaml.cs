using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models.Input;
using Valdelor.Etailer.Models.Output;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TokenFlexCardDisplayView : StackLayout
    {
        public TokenFlexCardDisplayView()
        {
            InitializeComponent();
        }
    }
}
