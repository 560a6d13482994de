// Stand-in for the Xamarin.Forms Android platform: Forms.Init, FormsAppCompatActivity, alerts and stored properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object AlertSubscriber = new object();

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            MessagingCenter.Unsubscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName);
            // Every alert is printed and answered at once, true when it has an accept button and
            // false otherwise, where Forms waits for the user's choice.
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                AndroidDevice.Print($"Alert: {alert.Title} | {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always light, whatever the device setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public bool IsInvokeRequired => !AndroidDevice.MainThread.IsCurrent;
        public void BeginInvokeOnMainThread(Action action) => AndroidDevice.MainThread.Post(_ => action(), null);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() => { if (callback()) StartTimer(interval, callback); }));

        /// <summary>
        /// Ticker creation, hashing, named colors, opening URIs, quitting and native sizing throw
        /// here, unlike the real platform.
        /// </summary>
        public Ticker CreateTicker() => throw new NotImplementedException();
        public string GetHash(string input) => throw new NotImplementedException();
        public string GetMD5Hash(string input) => throw new NotImplementedException();
        /// <summary>
        /// Fixed sizes per named size, whatever the element type, screen or useOldSizes flag.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, _ => 14 };
        public Color GetNamedColor(string name) => throw new NotImplementedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => new DeviceStorage();
        public void OpenUriAction(Uri uri) => throw new NotImplementedException();
        public void QuitApplication() => throw new NotImplementedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotImplementedException();
    }

    /// <summary>Keeps Application.Properties in a file of the device; reads and writes complete at once.</summary>
    class PropertiesDeserializer : IDeserializer
    {
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string PropertiesFile => AndroidDevice.File("properties.xml");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(PropertiesFile))
                return Task.FromResult<IDictionary<string, object>>(null);
            using var stream = File.OpenRead(PropertiesFile);
            return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using var stream = File.Create(PropertiesFile);
            Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's storage (Forms keeps downloaded images there), in the device folder.</summary>
    class DeviceStorage : IIsolatedStorageFile
    {
        static string Full(string path) => AndroidDevice.File(Path.Combine("storage", path));

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Full(path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary, so the Device.Styles entries real Forms supplies are
        /// absent.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application _application;
        bool _started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            // Pages the platform shows are enabled, so their alerts are sent rather than kept pending.
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(application.MainPage); };
            application.DescendantAdded += (s, e) => Show(e.Element as Page);
            Show(application.MainPage);
        }

        static void Show(Page page)
        {
            if (page != null)
                page.IsPlatformEnabled = true;
        }

        protected internal override void OnResume()
        {
            if (_started)
                _application.SendResume();
            else
                _application.SendStart();
            _started = true;
        }

        protected internal override void OnPause() => _application.SendSleep();
    }
}
