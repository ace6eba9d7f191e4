// Stands in for Xamarin.Forms.Platform.Android's Forms and FormsMaterial: Init installs this machine as Forms' platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        // ETAILER_DATA_DIR, default ./.appdata: where the device keeps the app's data.
        public static string DataDir
        {
            get { var d = Environment.GetEnvironmentVariable("ETAILER_DATA_DIR"); return Directory.CreateDirectory(string.IsNullOrEmpty(d) ? ".appdata" : d).FullName; }
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            LoadReferences(activity.GetType().Assembly, new HashSet<string>());
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always phone here. Xamarin.Forms chooses tablet or phone from the
            // screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            IsInitialized = true;
        }

        // An app's assemblies are all loaded on a phone, so DependencyService finds every [assembly: Dependency].
        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard" || !seen.Add(name.Name)) continue;
                try { LoadReferences(Assembly.Load(name), seen); } catch (IOException) { }
            }
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            public bool IsInvokeRequired => !UiThread.IsCurrent;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// The theme is fixed to Light in this stub, unlike Xamarin.Forms, which reads the
            /// night mode of the current configuration.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);
            public Ticker CreateTicker() => new AnimationsOffTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            /// <summary>
            /// Every name gives Color.Default here, whereas Xamarin.Forms looks the name up among
            /// the Android colour resources.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            /// <summary>
            /// The URI is only printed here, where Xamarin.Forms starts an ACTION_VIEW activity for
            /// it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Host.Print("[browser " + uri + "]");
            public void StartTimer(TimeSpan interval, Func<bool> callback) => UiThread.StartTimer(interval, callback);
            public void QuitApplication() => Host.Print("[finish]");
            /// <summary>
            /// The size is always zero here, where Xamarin.Forms measures the view's native
            /// renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 18, NamedSize.Body => 16, NamedSize.Caption => 12,
                NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, _ => 14,
            };
        }

        // A phone with animations switched off: every animation jumps to its end at once.
        sealed class AnimationsOffTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// These are fixed numbers here, whereas Xamarin.Forms reads them from the display
            /// metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(411, 891);
            public override double ScalingFactor => 2.625;
        }

        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var d = new ResourceDictionary();
                void Add(string key, double size) => d[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                Add(Device.Styles.TitleStyleKey, 24); Add(Device.Styles.SubtitleStyleKey, 16); Add(Device.Styles.BodyStyleKey, 16);
                Add(Device.Styles.CaptionStyleKey, 12); Add(Device.Styles.ListItemTextStyleKey, 16); Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return d;
            }
        }

        // Keeps Application.Properties in a file; answers at once, so the UI thread may block on it.
        sealed class Deserializer : IDeserializer
        {
            static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
            static string FilePath => Path.Combine(DataDir, "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (serializer)
                {
                    if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                    try { using var s = File.OpenRead(FilePath); return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(s)); }
                    catch (SerializationException) { return Task.FromResult<IDictionary<string, object>>(null); }
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (serializer)
                {
                    using var s = File.Create(FilePath);
                    serializer.WriteObject(s, new Dictionary<string, object>(properties));
                }
                return Task.CompletedTask;
            }
        }

        sealed class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(DataDir, "store", path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }

    public static class FormsMaterial
    {
        // Registers Material renderers on a phone; there are no renderers here.
        public static void Init(Context context, Bundle bundle) { }
    }
}
