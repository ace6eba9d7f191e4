// Stands in for the Android device itself: the hooks stubs/AndroidHost uses to play it.
using System;
using System.Collections.Generic;

namespace AndroidStandIn
{
    public static class Host
    {
        public static Action<string> Print = Console.WriteLine;
        // logcat: Android.Util.Log writes here.
        public static Action<string> LogCat = Console.Error.WriteLine;
        public static readonly List<Android.App.Notification> Posted = new List<Android.App.Notification>();
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
        public static readonly HashSet<string> SystemFeatures = new HashSet<string> { Android.Content.PM.PackageManager.FeatureMicrophone };
        public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();
        public static int SdkInt = 33;
        public static Android.Speech.SpeechRecognizer ActiveRecognizer;

        // What the microphone hears: delivered to the recognizer that is listening.
        public static void Say(string text) => ActiveRecognizer?.Hear(text);
    }
}
