// Stand-in for Xamarin.Forms.Platform.Android's Forms class and its platform services (Forms.Init):
// the main-thread queue, timers, named sizes, screen info, system styles and the properties store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>Must run on the UI thread: its SynchronizationContext becomes the main-thread queue.</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            // Both arguments are ignored in this stub; the real Forms.Init sets up from the
            // Android activity, while here the calling thread's context is the only input.
            var ui = SynchronizationContext.Current
                ?? throw new InvalidOperationException("Forms.Init must run on the UI thread (one with a SynchronizationContext).");
            Device.PlatformServices = new AndroidPlatformServices(ui, Thread.CurrentThread);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer());
        }
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly SynchronizationContext ui;
        readonly Thread uiThread;

        public AndroidPlatformServices(SynchronizationContext ui, Thread uiThread)
        {
            this.ui = ui;
            this.uiThread = uiThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != uiThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Fixed to Light in this stub; on Android, Xamarin.Forms reports the system's dark or
        /// light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }, null));
            lock (timers) timers.Add(timer); // keeps the timer alive until its callback says stop
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new UiTicker(ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's default text sizes (sp, 1 sp = 1 dp at the default font scale).
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws in this stub, whereas the Android platform services return the app's isolated
        /// storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("Isolated storage is not part of this platform stand-in.");

        /// <summary>
        /// Only prints in this stub; the Android platform services start an intent to open the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[launcher] {uri}");

        public void QuitApplication() => Console.WriteLine("[quit]");

        // There is no native view to measure: every control reports no size of its own.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animation clock: about 60 frames a second, each delivered on the UI thread.</summary>
    sealed class UiTicker : Ticker
    {
        readonly SynchronizationContext ui;
        Timer timer;

        public UiTicker(SynchronizationContext ui) => this.ui = ui;

        protected override void EnableTimer() => timer = new Timer(_ => ui.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>A phone: 1080x1920 pixels at density 3.</summary>
    sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values in this stub; the real device info reads the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The device styles (Device.Styles.*) that pages use as DynamicResource.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            d[Device.Styles.TitleStyleKey] = LabelStyle(24);
            d[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            d[Device.Styles.BodyStyleKey] = LabelStyle(14);
            d[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            d[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            d[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return d;
        }

        static Style LabelStyle(double fontSize) =>
            new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
    }

    /// <summary>Application.Properties, kept in a file in the app's data folder.</summary>
    sealed class PropertiesDeserializer : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string FilePath => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                using (var stream = File.OpenRead(FilePath))
                    result = (Dictionary<string, object>)serializer.ReadObject(stream);
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(FilePath))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
