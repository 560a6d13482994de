using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Unity;
using Unity.ServiceLocation;
using CommonServiceLocator;
using BELSARIX.Models;
using BELSARIX.Views;
using BELSARIX.Services;
using BELSARIX.ViewModels;
using Newtonsoft.Json;

namespace BELSARIX
{
    public partial class App : Prism.Unity.PrismApplication
    {
        /// <summary>
        /// Both hooks report through the same analytics instance and block on Wait, so the report
        /// is attempted before the handler returns.
        /// </summary>
        void UnHandledExceptions()
        {
            var analyticsService = Container.Resolve<IAnalyticsService>();

            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                analyticsService.TrackError((Exception)args.ExceptionObject).Wait();
            };

            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                // Only the first inner exception is reported; if there is none, null is passed on.
                analyticsService.TrackError(args.Exception?.InnerExceptions?.FirstOrDefault()).Wait();
            };
        }

        /// <summary>
        /// Brings each song's stored verse choices in line with the selected edition. In HBS mode
        /// choices are set on the wrappers only and nothing is saved here.
        /// </summary>
        async Task ManualTransformAppSettings()
        {
            if (AppSettings.Instance.IsHBS || AppSettings.Instance.IsNBS)
            {

                var songs = await DataService.Instance.GetAllSongs();
                // A null Choices on the first song is taken to mean no song has been converted
                // yet. The loop assumes GetWrappers returns one wrapper per song, in the same
                // order.
                if (songs.Any() && songs.First().Choices == null)
                {
                    var models = SongModel.GetWrappers(songs);
                    for (int i = 0; i < models.Count; i++)
                    {
                        if (!AppSettings.Instance.IsHBS)
                        {
                            var song = songs[i];
                            models[i].Choices = models[i].GetNbsChoices();
                            song.Choices = JsonConvert.SerializeObject(models[i].Choices);
                            await DataService.Instance.SaveSongAsync(song);
                        }
                        else
                        {
                            models[i].Choices = models[i].GetHbsChoices();
                        }
                    }
                }

                if (AppSettings.Instance.IsHBS)
                {
                    var songModelWrappers = await DataService.Instance.GetAllSongWrappers();
                    if (songModelWrappers.Any())
                    {
                        foreach (var songModel in songModelWrappers)
                        {
                            songModel.Choices = songModel.GetHbsChoices();
                        }
                    }
                }
            }
            else if (AppSettings.Instance.IsFBS)
            {

                var songModelWrappers = await DataService.Instance.GetAllSongWrappers();
                if (songModelWrappers.Any())
                {
                    foreach (var songModel in songModelWrappers)
                    {
                        songModel.Choices = songModel.GetFbsChoices();
                    }
                }
            }
            else
            {
                // Songs whose Choices are null are left as they are; all others are reset to an
                // empty Choices object.
                var songModels = (await DataService.Instance.GetAllSongs()).Where(x=>x.Choices != null).ToList();
                if (songModels.Any())
                {
                    foreach (var songModel in songModels)
                    {
                        songModel.Choices = JsonConvert.SerializeObject(new Choices());
                        await DataService.Instance.SaveSongAsync(songModel);
                    }
                }
            }
        }

        private IAnalyticsService analyticsService;

        public App(IPlatformInitializer platformInitializer = null) : base(platformInitializer)
        {
            InitializeComponent();

            // Lets code that uses ServiceLocator resolve from the same Unity container.
            UnityServiceLocator unityServiceLocator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => unityServiceLocator);

            UnHandledExceptions();

            var startTime = DateTime.Now;

            // Order matters: the handler is subscribed first, then stats load, then the edition
            // transform, and last every song's choices are rewritten.
            async Task LoadStats()
            {
                analyticsService = Container.Resolve<IAnalyticsService>();

                analyticsService.TrackEvent("App Launch");

                ContentPageBase.OnMethodNavigated += async (page, menthodName) =>
                {
                    if (page is RatePage && menthodName == "Worker")
                    {
                        analyticsService.TrackEvent("RatePage Exercise Recreated");
                    }

                    if (page is RatePage && menthodName == "OnAppearing")
                    {
                        analyticsService.TrackEvent("RatePage OnAppearing");
                    }

                    if (page is ContentPageBase pageBase && menthodName == "OnAppearing")
                    {
                        analyticsService.TrackEvent($"{page.GetType().Name} Opened");
                        await analyticsService.TrackPageView($"{page.GetType().Name} Opened");
                    }

                    // Unwraps a NavigationPage so the check below sees the page actually shown.
                    var lastPage = Current.MainPage;
                    if (lastPage is NavigationPage navPage)
                    {
                        lastPage = navPage.CurrentPage;
                    }

                    // Home page views are also counted whenever the visible page is NotFoundPage.
                    if ((page is HomePageTabbed || lastPage is NotFoundPage)
                        && menthodName == "OnAppearing")
                    {
                        await analyticsService.TrackPageView("Home Page Tabbed");
                    }
                };

                await Container.Resolve<DataStore>().GetStatsAsync();

                await ManualTransformAppSettings();

                await LoadAllSongsSampleChoices();
            }

            async Task LoadStats2()
            {
                // Milliseconds since the constructor began.
                analyticsService.TrackEvent("LoadStats2:-" + (DateTime.Now - startTime).TotalMilliseconds);
            }

            // LoadStats must start first: it assigns analyticsService before its first await, and
            // LoadStats2 reads that field.
            var task = LoadStats();
            Task.WhenAll(task, LoadStats2());
            // Runs once LoadStats ends, whether it completed or faulted.
            task.ContinueWith(x =>
            {
                analyticsService.TrackEvent("OverAll Task Time:" + (DateTime.Now - startTime).TotalMilliseconds);
            });
        }

        /// <summary>
        /// Rewrites and saves the choices of every song for the current edition: FBS, then HBS,
        /// otherwise NBS.
        /// </summary>
        async Task LoadAllSongsSampleChoices()
        {
            var songs = await DataService.Instance.GetAllSongs();
            List<SongModel> models = SongModel.GetWrappers(songs);
            foreach (var songModel in models)
            {
                // If titles repeat, the first match wins; First throws if no song matches.
                var song = songs.First(x => x.title == songModel.title && x.title_lower == songModel.title_lower);
                song.SongModel = null;

                Choices choices = null;
                if (AppSettings.Instance.IsFBS)
                {
                    choices = songModel.GetFbsChoices();
                    song.Choices = JsonConvert.SerializeObject(choices);
                }
                else if (AppSettings.Instance.IsHBS)
                {
                    choices = songModel.GetHbsChoices();
                    song.Choices = JsonConvert.SerializeObject(choices);
                }
                else
                {
                    choices = songModel.GetNbsChoices();
                    song.Choices = JsonConvert.SerializeObject(choices);
                }
                song.SongModel = null;

                await DataService.Instance.SaveSongAsync(song);
            }
        }

        protected override void OnInitialized()
        {
        }

        /// <summary>
        /// Prism calls this from the base constructor, so these registrations exist before the
        /// constructor body resolves IAnalyticsService. Each RegisterInstance resolves once and
        /// shares that instance, while YoutubeApiService is created anew on each resolve.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {

            containerRegistry.RegisterForNavigation<SongDetailPage, SongDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<SongsListPageBase, SongsListPageBaseViewModel>();
            containerRegistry.RegisterInstance<IDataStore<Item>>(Container.Resolve<DataStore>());
            containerRegistry.Register<YoutubeApiService>();
            containerRegistry.RegisterInstance<INotificationScheduler>(Container.Resolve<LocalNotificationScheduler>());
            containerRegistry.RegisterInstance<IAdsService>(Container.Resolve<AdsService>());
            containerRegistry.RegisterInstance<IDataService>(Container.Resolve<DataService>());
            containerRegistry.RegisterInstance<IAnalyticsService>(Container.Resolve<AnalyticsServiceAppCenter>());
        }
    }
}
