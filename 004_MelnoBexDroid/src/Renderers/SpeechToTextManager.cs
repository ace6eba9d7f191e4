/*
 * Starts and stops speech recognition for shared code. Each start builds a new recognizer on the
 * activity captured when this manager was created, starts it, and stores it so StopSpeechToText
 * can stop it and drop the reference. Results reach shared code through the recognizer's messages,
 * not through this class.
 */
using Android.App;
using Xamarin.Forms;
using MelnoBex.Droid.Renderers;
using Valdelor.Etailer.Interfaces;
using Plugin.CurrentActivity;
using Java.Util;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(SpeechToTextManager))]
namespace MelnoBex.Droid.Renderers
{
    public class SpeechToTextManager : ISpeechToText
    {
        private Activity _activity;
        private CustomSpeechRecognizer _recognizer;
        public SpeechToTextManager()
        {
            _activity = CrossCurrentActivity.Current.Activity;
        }
        public void StartSpeechToText(string LanguageCulture)
        {
             var speechRecognizer= new CustomSpeechRecognizer(_activity, LanguageCulture);
             speechRecognizer.StartListening();
             // A second start without a stop replaces the stored recognizer, so a later stop
             // reaches only the newest one.
             _recognizer = speechRecognizer;
        }


        public void StopSpeechToText()
        {
            // The null-conditional makes stop a no-op when no session is active.
            _recognizer?.StopListening();
            _recognizer = null;
        }
    }
}
