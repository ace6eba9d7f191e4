using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPageViewer : ContentPage
    {
        public WebPageViewer()
        {
            InitializeComponent();
            // The back-button title set here is used on pages pushed on top of this one, so their
            // back button shows no text.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML-created CustomTitle and WebViwer
        /// exist before they are assigned.
        /// </summary>
        public WebPageViewer(string title, HtmlWebViewSource html) : this()
        {
            CustomTitle.Text = title;
            WebViwer.Source = html;
        }
        public WebPageViewer(string title, string url) : this()
        {
            CustomTitle.Text = title;
            // A null or empty url hides the web view and shows the under-construction view
            // instead.
            if (!string.IsNullOrEmpty(url))
            {
                // The string converts implicitly to a UrlWebViewSource.
                WebViwer.Source = url;
            }
            else
            {
                ShowUnderConstructionViewer();
            }
        }

        void ShowUnderConstructionViewer()
        {
            WebViwer.IsVisible = false;
            UnderConstructionViewer.IsVisible = true;
        }
    }
}
