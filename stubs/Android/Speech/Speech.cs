// Stands in for Android.Speech: the recognizer hears what AndroidStandIn.Host.Say is given while it listens.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Android.Speech
{
    public enum SpeechRecognizerError { NoMatch = 7 }

    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string LanguageModelFreeForm = "free_form";
        public const string ExtraPreferOffline = "android.speech.extra.PREFER_OFFLINE";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
    }

    public interface IRecognitionListener
    {
        void OnBeginningOfSpeech();
        void OnBufferReceived(byte[] buffer);
        void OnEndOfSpeech();
        void OnError(SpeechRecognizerError error);
        void OnEvent(int eventType, Bundle @params);
        void OnPartialResults(Bundle partialResults);
        void OnReadyForSpeech(Bundle @params);
        void OnResults(Bundle results);
        void OnRmsChanged(float rmsdB);
    }

    public class SpeechRecognizer : Java.Lang.Object
    {
        public const string ResultsRecognition = "results_recognition";
        IRecognitionListener listener;

        SpeechRecognizer() { }
        public static SpeechRecognizer CreateSpeechRecognizer(Context context) => new SpeechRecognizer();
        public void SetRecognitionListener(IRecognitionListener listener) => this.listener = listener;
        public Intent RecognizerIntent { get; private set; }

        public void StartListening(Intent recognizerIntent)
        {
            RecognizerIntent = recognizerIntent;
            Host.ActiveRecognizer = this;
            // This is called before StartListening returns here; Android reports readiness later,
            // on the main thread.
            listener?.OnReadyForSpeech(new Bundle());
        }

        /// <summary>
        /// This only stops hearing here; Android goes on to deliver results or an error for the
        /// speech it has already captured.
        /// </summary>
        public void StopListening() { if (Host.ActiveRecognizer == this) Host.ActiveRecognizer = null; }

        internal void Hear(string text)
        {
            StopListening();
            if (string.IsNullOrWhiteSpace(text)) { listener?.OnError(SpeechRecognizerError.NoMatch); return; }
            listener?.OnBeginningOfSpeech();
            listener?.OnEndOfSpeech();
            var results = new Bundle();
            results.PutStringArrayList(ResultsRecognition, new List<string> { text.Trim() });
            listener?.OnResults(results);
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult { Error = -1, Success = 0 }

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener { void OnInit(OperationResult status); }
    }
}
