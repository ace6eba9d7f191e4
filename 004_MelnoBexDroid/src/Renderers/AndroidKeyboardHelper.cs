/*
 * Hides the soft keyboard for the activity currently tracked by the CurrentActivity plugin. It
 * passes that activity's window token, so the call works on the whole window and not on one
 * particular view.
 */
using Plugin.CurrentActivity;
using MelnoBex.Droid.Renderers;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidKeyboardHelper))]

namespace MelnoBex.Droid.Renderers
{
    public class AndroidKeyboardHelper : Valdelor.Etailer.Interfaces.IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var inputMethodManager = Android.Views.InputMethods.InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity.ApplicationContext);
            // NotAlways hides the keyboard unless the user explicitly forced it open.
            inputMethodManager.HideSoftInputFromWindow(
                CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken,
                Android.Views.InputMethods.HideSoftInputFlags.NotAlways);

        }
    }
}
