// Stands in for FFImageLoading.Forms: CachedImage is a plain Image with the loader's extra settings.
namespace FFImageLoading.Forms
{
    using Xamarin.Forms;

    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
    }
}

// Namespaces the app imports without using a member of them.
namespace FFImageLoading { class Namespace { } }
namespace FFImageLoading.Transformations { class Namespace { } }
