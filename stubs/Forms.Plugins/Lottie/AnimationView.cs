// Stands in for Lottie.Forms (Com.Airbnb.Xamarin.Forms.Lottie): holds the animation's name and whether it plays.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum RepeatMode { Restart, Reverse, Infinite }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), null, propertyChanged: AutoStart);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false, propertyChanged: AutoStart);
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);
        public string Animation { get => (string)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public bool IsPlaying { get => (bool)GetValue(IsPlayingProperty); set => SetValue(IsPlayingProperty, value); }
        public RepeatMode RepeatMode { get => (RepeatMode)GetValue(RepeatModeProperty); set => SetValue(RepeatModeProperty, value); }
        public int RepeatCount { get => (int)GetValue(RepeatCountProperty); set => SetValue(RepeatCountProperty, value); }
        public float Speed { get => (float)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }

        /// <summary>
        /// Only the flag changes here: nothing is drawn, and Speed, RepeatMode and RepeatCount are
        /// never read, so IsPlaying stays true until StopAnimation or a direct set.
        /// </summary>
        public void PlayAnimation() => IsPlaying = true;
        public void StopAnimation() => IsPlaying = false;

        static void AutoStart(BindableObject b, object o, object n)
        {
            var v = (AnimationView)b;
            if (v.AutoPlay && v.Animation != null) v.IsPlaying = true;
        }
    }
}
