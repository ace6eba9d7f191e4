/*
 * A compiled XAML resource dictionary theme whose entries come from its paired XAML markup.
 */
namespace Valdelor.Etailer.Themes
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeldeVioTheme : global::Xamarin.Forms.ResourceDictionary
    {
        
        public TeldeVioTheme()
        {
            // Loads the resources declared in XAML; without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
