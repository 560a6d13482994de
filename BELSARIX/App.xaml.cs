/*
 * Bootstraps the Prism application for Xamarin.Forms. Prism's base initialization calls
 * RegisterTypes, which builds the Unity container, exposes it through the common service locator,
 * registers services and page/view-model pairs, and writes startup diagnostics. Initialize then
 * reports unhandled exceptions to the analytics service and registers for notifications.
 * OnInitialized loads the XAML resources, sets the font sizes and opens either the maintenance
 * page or the main page. OnSleep stores a timestamp that OnResume compares with the settings
 * timeout to send the user back to the main page.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using BELSARIX.Models;
using BELSARIX.Services;
using BELSARIX.ViewModels;
using BELSARIX.Views;
using Newtonsoft.Json;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.ServiceLocation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BELSARIX
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Null until the first OnSleep, so a resume that follows no sleep never triggers the
        /// timeout check.
        /// </summary>
        private DateTime? _lastAccessed;
        public const string FCM_CHANNEL_ID = "GeauxVoteChannelId";
        /// <summary>
        /// Build label written into the startup trace line next to the app version.
        /// </summary>
        private const string BUILD = "2022012-1";

        public App() : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// Runs once, before any App instance exists, so the brush flag is set before any page is
        /// built.
        /// </summary>
        static App()
        {
            Device.SetFlags(new string[] { "Brush_Experimental" });
        }

        protected override void Initialize()
        {
            // RegisterTypes runs inside this call, so the service locator and the registrations it
            // needs exist before the lookups below.
            base.Initialize();
            var analyticsService = ServiceLocator.Current.GetInstance<IAnalyticsService>();
            try
            {
                //// Catch unchecked exceptions and log them.
                AppDomain.CurrentDomain.UnhandledException += (s, e) => analyticsService.TrackError((Exception)e.ExceptionObject);
                // Exceptions from faulted tasks that nothing awaited are reported the same way.
                TaskScheduler.UnobservedTaskException += (s, e) => analyticsService.TrackError(e.Exception);

                var messagingService = ServiceLocator.Current.GetInstance<IMessagingService>();
                messagingService.RegisterForNotifications();
            }
            catch (Exception e)
            {
                // Blocks until the error report's task finishes, so the report completes before
                // initialization continues.
                analyticsService.TrackError(e).Wait();
            }
        }

        private void SetFonts()
        {
            // On Android the font resource keys are left unchanged.
            if (Device.RuntimePlatform == "Android")
                return;


            // Body size is capped at 21 and scaled by 16/17; a body size of 17 gives normal 16,
            // small 12 and medium 14, while any body size of 21 or more gives about 19.76.
            double normal = Math.Min(21, Device.GetNamedSize(NamedSize.Body, typeof(Label))) * 16 / 17;
            double small = normal * 12 / 16;
            double medium = normal * 14 / 16;


            Resources["MicroFont"] = small;
            Resources["SmallFont"] = medium;
            Resources["NormalFont"] = normal;
            // 19.76 is roughly normal at the 21 cap, so tiles stop growing once the body size
            // reaches that cap.
            Resources["TileFont"] = Math.Min(normal, 19.76);

            // With normal 16 these give large 18, super large 20 and a calendar day font of 30.
            Resources["LargeFont"] = normal * 18 / 16;
            Resources["SuperLargeFont"] = normal * 20 / 16;
            double calendarDayFont = normal * 30 / 16;
            Resources["CalendarDayFont"] = Math.Min(calendarDayFont, 38);
        }


        protected override async void OnInitialized()
        {
            var settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
            // SetFonts runs after InitializeComponent, so the computed sizes are written after the
            // XAML resources have loaded.
            InitializeComponent();
            SetFonts();
            // Maintenance is shown only when settings were retrieved at least once and either a
            // forced update is flagged or the service is not live. The leading slash resets the
            // navigation stack; MainPage is pushed relatively.
            if (settingsService.LastRetrieved.HasValue && (settingsService.ForceUpdate || !settingsService.IsLive))
                await NavigationService.NavigateAsync("/MaintenancePage");
            else
                await NavigationService.NavigateAsync("MainPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            #region Service Locator Setup

            // The Prism registry wraps the Unity container. Registering on the container directly
            // makes the same registrations visible to Prism and to ServiceLocator.Current.
            var container = containerRegistry.GetContainer();

            container
                .AddExtension(new Unity.ForceActivation());

            var unityServiceLocator = new UnityServiceLocator(container);
            // Set before any GetInstance call below, and before Initialize and OnResume, which
            // resolve through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => unityServiceLocator);

            #endregion Service Locator Setup

            // Register any platform specific implementations
            PlatformInitializer.RegisterTypes(containerRegistry);

            // Helpers
            var platformProperties = unityServiceLocator.GetInstance<IPlatformProperties>();

            // Singleton for the container's lifetime, built with the configured environment.
            container.RegisterType<ITraceService, TraceService>(
            new ContainerControlledLifetimeManager(),
            new InjectionConstructor(Config.Environment));

            // Singleton whose platform label joins platform and detail with " - ", followed by the
            // environment and app version.
            container.RegisterType<IAnalyticsService, AnalyticsService>(
            new ContainerControlledLifetimeManager(),
            new InjectionConstructor(Config.VoterPortalServiceUrl, $"{platformProperties.Platform} - {platformProperties.PlatformDetail}", Config.Environment, AppInfo.VersionString));

            // Resolved now so the same singleton can trace startup and be handed to the settings
            // instance below.
            var traceService = unityServiceLocator.GetInstance<ITraceService>();

            // Registered without a lifetime manager, so Unity builds a new instance on each
            // resolve.
            container.RegisterType<IAlertHelper, AlertHelper>();
            container.RegisterType<IStorageService, LocalStorageService>();
            container.RegisterType<IMapService, MapService>();
            container.RegisterType<IDevicePermissionsService, DevicePermissionsService>();

            // Services
            container.RegisterType<SearchService>(
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor(Config.VoterPortalServiceUrl));
            container.RegisterType<IVoterDataService, VoterDataService>(
                new ContainerControlledLifetimeManager(),
                new InjectionConstructor(Config.VoterPortalServiceUrl, platformProperties.Platform));

            // An existing static settings instance is reused and given the trace service;
            // otherwise Unity creates one singleton on first resolve.
            if (SettingsService.Instance != null)
            {
                SettingsService.Instance.TraceService = traceService;
                container.RegisterInstance<ISettingsService>(SettingsService.Instance);
            }
            else
            {
                container.RegisterType<ISettingsService, SettingsService>(new ContainerControlledLifetimeManager());
            }


            // Initialize Firebase
            unityServiceLocator.GetInstance<IFirebaseInitializer>()
                .Initialize(unityServiceLocator.GetInstance<IStorageService>(), unityServiceLocator.GetInstance<ITraceService>(),
                    unityServiceLocator.GetInstance<IAnalyticsService>());


            var messagingService = unityServiceLocator.GetInstance<IMessagingService>();
            // The messaging service gets its tracer through a property rather than its
            // constructor.
            messagingService.TraceService = unityServiceLocator.GetInstance<ITraceService>();

            traceService.Trace("Starting up - version " + AppInfo.VersionString + " build " + BUILD);


            var storageService = unityServiceLocator.GetInstance<IStorageService>();
            // Null persisted info is traced as not logged in.
            var info = storageService.GetPersistedInfo();

            traceService.Trace("API: " + Config.VoterPortalServiceUrl);

            if (info!=null)
                traceService.Trace($"Voter: {info.VoterRegistrationId} - {(info.SearchedBoth ? "Searched both" : "Partial login")}");
            else
                traceService.Trace($"Voter: Not logged in");

            // Only the first 20 characters of the push token are logged; a null token leaves that
            // part blank.
            traceService.Trace($"Push Subscription: {storageService.PushSubscriptionId}  {storageService.PushToken?.Substring(0,20)}");

            // Application property keys starting with "Choices" are split on underscores and their
            // second segment is logged; "Choices_42" contributes "42".
            var markKeysString = String.Join(", ", Current.Properties.Keys.Where(x => x.StartsWith("Choices")).Select(x => x.Split("_")[1]).ToArray());
            traceService.Trace($"Markings: {markKeysString}");


            //Register For Navigation
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Each page is paired with its view model, so navigating by the page name creates that
            // view model as its binding context.
            containerRegistry.RegisterForNavigation<MainPage, MainViewModel>();
            containerRegistry.RegisterForNavigation<VoterSearchPage, VoterSearchViewModel>();
            containerRegistry.RegisterForNavigation<MasterPage, MasterViewModel>();
            containerRegistry.RegisterForNavigation<VoterLandingPage, VoterLandingViewModel>();
            containerRegistry.RegisterForNavigation<VoterDetailPage, VoterDetailViewModel>();
            containerRegistry.RegisterForNavigation<MessageDetailPage, MessageDetailViewModel>();
            containerRegistry.RegisterForNavigation<WhatToBringPage, WhatToBringViewModel>();
            containerRegistry.RegisterForNavigation<LocationTypePage, LocationTypeViewModel>();
            containerRegistry.RegisterForNavigation<LocationListPage, LocationListViewModel>();
            containerRegistry.RegisterForNavigation<ElectionCalendarPage, ElectionCalendarViewModel>();
            containerRegistry.RegisterForNavigation<LocationPage, LocationViewModel>();
            containerRegistry.RegisterForNavigation<RegistrarOfficePage, RegistrarOfficeViewModel>();
            containerRegistry.RegisterForNavigation<DistrictsPage, DistrictsViewModel>();
            containerRegistry.RegisterForNavigation<OfficialsPage, OfficialsViewModel>();
            containerRegistry.RegisterForNavigation<BallotPage, BallotViewModel>();
            containerRegistry.RegisterForNavigation<RegistrarPage, RegistrarViewModel>();
            containerRegistry.RegisterForNavigation<VoterChoicePage, VoterChoiceViewModel>();
            containerRegistry.RegisterForNavigation<NotificationsPage, NotificationsViewModel>();
            containerRegistry.RegisterForNavigation<NotificationsUnavailablePage, NotificationsUnavailableViewModel>();
            containerRegistry.RegisterForNavigation<MaintenancePage, MaintenanceViewModel>();
            containerRegistry.RegisterForNavigation<DebugPage, DebugViewModel>();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            try
            {
                SetFonts();
                var settingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
                // With a 30 minute timeout, a 45 minute absence resets navigation to MainPage,
                // while a 10 minute one leaves the current page. Any exception in this check is
                // swallowed, so resuming continues.
                if (settingsService != null && _lastAccessed.HasValue && (DateTime.Now - _lastAccessed.Value).TotalMinutes > settingsService.AppTimeoutInMinutes)
                {
                    //Timed Out, Take them back to the main page.
                    NavigationService.NavigateAsync("/MainPage");
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected override void OnStart()
        {
        }

        /// <summary>
        /// The timestamp saved here is the one OnResume measures the absence from.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            _lastAccessed = DateTime.Now;
        }
    }
}
