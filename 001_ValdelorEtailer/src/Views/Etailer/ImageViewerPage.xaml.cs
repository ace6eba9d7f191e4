using System;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Represents a full-screen image viewer with pinch-to-zoom functionality.
    /// </summary>
    public partial class ImageViewerPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageViewerPage"/> class.
        /// </summary>
        public ImageViewerPage()
        {
            this.InitializeComponent();
            // The empty title leaves only the arrow on the back button of a page pushed after this
            // one.
            NavigationPage.SetBackButtonTitle(this, "");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageViewerPage"/> class with an image URL.
        /// </summary>
        /// <param name="ImageSource">The URL or file path of the image to display.</param>
        public ImageViewerPage(string ImageSource) : this()
        {
            // The string is converted implicitly to an ImageSource, read as a URI or a file path.
            this.ItemImageView.Source = ImageSource;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageViewerPage"/> class with an image source.
        /// </summary>
        /// <param name="ImageSource">The image source to display.</param>
        public ImageViewerPage(ImageSource ImageSource) : this()
        {
            this.ItemImageView.Source = ImageSource;
        }

        /// <summary>
        /// Handles the close button click event, navigating back to the previous page.
        /// </summary>
        private async void btnClose_Clicked(object sender, EventArgs eventArgs)
        {
            // The viewer is expected to be shown modally through Shell navigation; any other way
            // of presenting it will not be closed here.
            await Shell.Current.Navigation.PopModalAsync();
        }
    }
}
