// Stands in for Android.Content.PM: the package manager answers from the app's AndroidManifest.xml and AndroidStandIn.Host.InstalledPackages.
using System;
using System.IO;
using System.Xml.Linq;
using AndroidStandIn;

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";
        internal static readonly PackageManager Device = new PackageManager();

        // The app's own package, read from the AndroidManifest.xml the head ships beside its assembly.
        internal static readonly PackageInfo Manifest = ReadManifest(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        static PackageInfo ReadManifest(string path)
        {
            var m = File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return new PackageInfo
            {
                PackageName = (string)m.Attribute("package") ?? "app",
                VersionName = (string)m.Attribute(android + "versionName") ?? "1.0",
                LongVersionCode = long.TryParse((string)m.Attribute(android + "versionCode"), out var code) ? code : 1
            };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Manifest.PackageName) return Manifest;
            if (!Host.InstalledPackages.Contains(packageName)) throw new NameNotFoundException(packageName);
            // Any other installed package reports version name 1.0 and code 1 here, and the flags
            // are ignored; Android returns that package's real version and, with Activities, its
            // activities.
            return new PackageInfo { PackageName = packageName, VersionName = "1.0", LongVersionCode = 1 };
        }

        public bool HasSystemFeature(string featureName) => Host.SystemFeatures.Contains(featureName);

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
