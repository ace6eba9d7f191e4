/*
 * A WebView with a bindable Uri string and a single string callback that the code holding the view
 * registers, clears and triggers.
 */
using System;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class HybridWebView : WebView
    {
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Replaces any earlier callback; only one is held at a time.
        /// </summary>
        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        /// <summary>
        /// Does nothing when no callback is registered or the data is null.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }

    }
}
