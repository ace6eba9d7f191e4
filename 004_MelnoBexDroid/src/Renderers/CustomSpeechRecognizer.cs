/*
 * Wraps Android's SpeechRecognizer for one listening session. If the device reports a microphone,
 * the constructor creates a recognizer bound to this listener and a free-form recognition intent
 * in the requested language. StartListening and StopListening pass straight through to the
 * recognizer. Android then calls back the listener methods, of which only OnResults and OnError do
 * anything. Both send through MessagingCenter under "SpeechRecognition", carrying either the top
 * match or "NOT_RECOGNIZED".
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using System.Collections.Generic;
using Android.Speech.Tts;
using Java.Lang;
using Valdelor.Etailer.Interfaces;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using Android.Media;

[assembly: Xamarin.Forms.Dependency(typeof(CustomSpeechRecognizer))]
namespace MelnoBex.Droid.Renderers
{
    public class CustomSpeechRecognizer : Java.Lang.Object, IRecognitionListener, TextToSpeech.IOnInitListener, ISpeechResultSender
    {
        SpeechRecognizer _speech;
        Intent _speechIntent;
        Context _context;
        /// <summary>
        /// Holds the last top match. It is an empty string until the first result, and it stays
        /// null when there is no microphone.
        /// </summary>
        public string Words;
        public CustomSpeechRecognizer(Context _context, string LanguageCulture)
        {
            this._context = _context;
           

            // Without the microphone feature, neither the recognizer nor the intent is created.
            if (_context.PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone))
            {
                Words = "";

                _speech = SpeechRecognizer.CreateSpeechRecognizer(this._context);
                // Registering this object as the listener sends all of the callbacks below to this
                // instance.
                _speech.SetRecognitionListener(this);

                _speechIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
                _speechIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, RecognizerIntent.LanguageModelFreeForm);
                _speechIntent.PutExtra(RecognizerIntent.ActionRecognizeSpeech, RecognizerIntent.ExtraPreferOffline);
                // The culture string is passed on exactly as given, for example "tr-TR".
                _speechIntent.PutExtra(RecognizerIntent.ExtraLanguage, LanguageCulture);

            }
        }

        public void StartListening()
        {
            _speech.StartListening(_speechIntent);
        }

        public void StopListening()
        {
            _speech.StopListening();
        }

        public void OnBeginningOfSpeech()
        {
        }

        public void OnBufferReceived(byte[] buffer)
        {
        }

        public void OnEndOfSpeech()
        {
        }

        public void OnError([GeneratedEnum] SpeechRecognizerError error)
        {
            // Only NoMatch produces a message; every other error sends nothing.
            if (error == SpeechRecognizerError.NoMatch)
            {
                MessagingCenter.Send<ISpeechResultSender, string>(this, "SpeechRecognition", "NOT_RECOGNIZED");
            }
        }

        public void OnEvent(int eventType, Bundle @params)
        {
        }

        public void OnInit([GeneratedEnum] Android.Speech.Tts.OperationResult status)
        {
        }

        public void OnPartialResults(Bundle partialResults)
        {

        }

        public void OnReadyForSpeech(Bundle @params)
        {
        }

        public void OnResults(Bundle results)
        {
            IList<string> matches = results.GetStringArrayList(SpeechRecognizer.ResultsRecognition);
            // A missing or empty result list is handled like NoMatch, so subscribers receive
            // "NOT_RECOGNIZED" in that case too.
            if (matches == null || matches.Count == 0) { OnError(SpeechRecognizerError.NoMatch); return; }

            // The first entry is the recognizer's most confident match.
            Words = matches[0].ToString();
            MessagingCenter.Send<ISpeechResultSender, string>(this, "SpeechRecognition", Words);
        }

        public void OnRmsChanged(float rmsdB)
        {
        }

    }
}
