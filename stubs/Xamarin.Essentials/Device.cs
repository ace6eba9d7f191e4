// Stands in for Xamarin.Essentials' device and app information (DeviceInfo, DevicePlatform, AppInfo, VersionTracking) on the Android stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.OS;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Model => Build.Model;
        public static string Manufacturer => Build.Manufacturer;
        /// <summary>
        /// Gives the model, unlike Xamarin.Essentials, which on Android reads the user-set device
        /// name and falls back to the model only when none is set.
        /// </summary>
        public static string Name => Build.Model;
        public static string VersionString => Build.VERSION.Release;
        public static Version Version => Version.TryParse(VersionString.Contains('.') ? VersionString : VersionString + ".0", out var v) ? v : new Version(0, 0);
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class AppInfo
    {
        static Android.Content.PM.PackageInfo Info => Platform.AppContext.PackageManager.GetPackageInfo(Platform.AppContext.PackageName, 0);
        public static string VersionString => Info.VersionName;
        public static string BuildString => Info.LongVersionCode.ToString();
    }

    public static class VersionTracking
    {
        const string VersionsKey = "VersionTracking.Versions", BuildsKey = "VersionTracking.Builds";

        public static string CurrentVersion => AppInfo.VersionString;
        public static string CurrentBuild => AppInfo.BuildString;

        // Records this version and build in the app's history, kept in the Essentials preferences file.
        public static void Track()
        {
            Preferences.Add(VersionsKey, CurrentVersion);
            Preferences.Add(BuildsKey, CurrentBuild);
        }
    }

    // Essentials' preferences store: a JSON file in the device's data folder (ETAILER_DATA_DIR, default ./.appdata).
    static class Preferences
    {
        static readonly object gate = new object();
        static string Path => System.IO.Path.Combine(Directory.CreateDirectory(Environment.GetEnvironmentVariable("ETAILER_DATA_DIR") is string d && d != "" ? d : ".appdata").FullName, "xamarin.essentials.json");

        /// <summary>
        /// Unlike Xamarin.Essentials, whose public Preferences keeps values in Android
        /// SharedPreferences, this internal store can only append strings to lists in a JSON file.
        /// </summary>
        internal static void Add(string key, string value)
        {
            lock (gate)
            {
                var all = File.Exists(Path) ? JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(Path)) : new Dictionary<string, List<string>>();
                if (!all.TryGetValue(key, out var list)) all[key] = list = new List<string>();
                if (list.LastOrDefault() == value) return;
                list.Add(value);
                File.WriteAllText(Path, JsonSerializer.Serialize(all));
            }
        }
    }
}
