// Stands in for Xamarin.CommunityToolkit's MediaElement: plays no picture; once played it opens and, after a short while, ends.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null, propertyChanged: (b, o, n) => { var m = (MediaElement)b; if (m.AutoPlay && n != null) m.Play(); });
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit);
        public static readonly BindableProperty ShowsPlaybackControlsProperty = BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(double), typeof(MediaElement), 1d);
        public MediaSource Source { get => (MediaSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public bool ShowsPlaybackControls { get => (bool)GetValue(ShowsPlaybackControlsProperty); set => SetValue(ShowsPlaybackControlsProperty, value); }
        public double Speed { get => (double)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }

        public event EventHandler MediaOpened, MediaEnded;
        public bool IsPlaying { get; private set; }

        // Playing takes one second here: MediaOpened now, MediaEnded when the timer fires.
        public void Play()
        {
            if (IsPlaying || Source == null) return;
            IsPlaying = true;
            MediaOpened?.Invoke(this, EventArgs.Empty);
            // Neither Speed nor the length of the media changes this timer, and no picture or
            // sound comes out, whereas the real control plays the media and ends when it does.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => { if (IsPlaying) { IsPlaying = false; MediaEnded?.Invoke(this, EventArgs.Empty); } return false; });
        }
    }

    public class MediaSource
    {
        public Uri Uri { get; set; }
        public static implicit operator MediaSource(string source) => source == null ? null : new MediaSource { Uri = new Uri(source, UriKind.RelativeOrAbsolute) };
    }
}
