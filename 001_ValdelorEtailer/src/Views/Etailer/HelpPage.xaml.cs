/*
 * Content page with compiled XAML whose constructor loads its markup layout and sets its
 * back-button title.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            InitializeComponent();
            // This title shows on the back button of pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
