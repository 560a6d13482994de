/*
 * Drives the start page: it restores login state from storage, keeps settings and persisted voter
 * data fresh, and gates the main navigation commands on that data. Initialize and OnNavigatedTo
 * both start EnsureSettings, which refreshes settings on a five-minute window, sends the app to
 * the maintenance page when settings demand it and reloads voter data on a thirty-minute window.
 * The navigation commands go through NavigateIfReady, which sends logged-in users to the requested
 * page and other users to the voter search page with a destination marker. Loading is shared with
 * the base Try and guards against overlapping refreshes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELSARIX.Models;
using BELSARIX.Services;
using Prism.Navigation;
using Xamarin.Forms;

namespace BELSARIX.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private string _version;

        private bool _isLoggedIn;
        private string _firstName;

        #region " services "
        [Unity.Dependency]
        public ISettingsService SettingsService { private get; set; }

        [Unity.Dependency]
        internal IStorageService StorageService { private get; set; }
        #endregion " services "

        #region " Commands "
        public ICommand Ballot => new AsyncCommand(() => {

            var destination = "MasterPage/NavigationPage/BallotPage";

            var forwardingParameters = new NavigationParameters();
            // The "destination" value only reaches the search page; logged-in users navigate
            // without it.
            forwardingParameters.Add("destination", "ballot");

            return NavigateIfReady(destination, forwardingParameters);
        });

        public ICommand VotingLocation => new AsyncCommand(() => {

            var destination = "MasterPage/NavigationPage/LocationTypePage";

            var forwardingParameters = new NavigationParameters();
            forwardingParameters.Add("destination", "location");

            return NavigateIfReady(destination, forwardingParameters);
        });

        public ICommand ElectionCalendar => new AsyncCommand(() => {

            var destination = "MasterPage/NavigationPage/ElectionCalendarPage";

            var forwardingParameters = new NavigationParameters();
            forwardingParameters.Add("destination", "calendar");

            return NavigateIfReady(destination, forwardingParameters);
        });

        public ICommand Search => new AsyncCommand (() => NavigateIfReady (null, null));

        public ICommand JumpIn => new AsyncCommand(() => NavigateIfReady("MasterPage/NavigationPage/VoterLandingPage", null));

        /// <summary>
        /// The URL is read from settings when the command runs; a malformed or null setting makes
        /// the Uri constructor throw, which Try turns into the application-error alert.
        /// </summary>
        public ICommand ElectionResults => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.ResultsUrl))));

        public ICommand ChangeRegistration => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.VoterRegistrationUrl))));

        public ICommand RequestBallot => new AsyncCommand(() => Try(() => OpenExternalUri(new Uri(SettingsService.RequestBallotUrl))));

        /// <summary>
        /// Clears stored voter data before resetting the bound name and login flag, so if the clear
        /// throws the page keeps showing the logged-in state.
        /// </summary>
        public ICommand Logout => new AsyncCommand(() => Try(async () => {
            await VoterDataService.ClearVoter();
            FirstName = string.Empty;
            IsLoggedIn = false;
        }));

        public ICommand ShowDebugLog => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("DebugPage")));
        #endregion " Commands "

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set {
                _isLoggedIn = value;
                RaisePropertyChanged(nameof(IsLoggedIn));
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        public override void Initialize (INavigationParameters parameters)
        {
            base.Initialize(parameters);

            BeginInitializeAsync();
        }

        /// <summary>
        /// Called without awaiting. The login flag and first name are set synchronously from
        /// storage before the first await.
        /// </summary>
        public async void BeginInitializeAsync ()
        {
            IsLoggedIn = StorageService.IsPersisted;
            if (IsLoggedIn)
            {
                var voterInfo = StorageService.GetPersistedInfo();
                FirstName = voterInfo.FirstName;
            }

            if (await EnsureSettings())
            {
                Version = SettingsService.Version;
                EnvironmentColor = SettingsService.EnvironmentColor;

                // At most one alert is shown: a non-blank site message takes precedence over the
                // update notice.
                if (!string.IsNullOrWhiteSpace (SettingsService.SiteMessage))
                    AlertHelper.DisplayAlert (null, SettingsService.SiteMessage);
                else if (SettingsService.UpdateAvailable)
                    AlertHelper.DisplayAlert("App Version", "There is a newer version of the app available for download.");
            }
        }

        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                RaisePropertyChanged(nameof(Version));
            }
        }

        /// <summary>
        /// Skips the request while a refresh is running, because EnsureSettings sets Loading
        /// itself; navigation happens only when EnsureSettings returns true.
        /// </summary>
        async Task NavigateIfReady(string page, NavigationParameters forwardingParameters)
        {
            if (Loading)
            {
                return;
            }

            var dataLoaded = await EnsureSettings();

            if (dataLoaded)
            {
                if (IsLoggedIn)
                    await NavigationService.NavigateAsync(page);
                else
                    await NavigationService.NavigateAsync(nameof(BELSARIX.Views.VoterSearchPage), forwardingParameters);
            }
        }

        async Task<bool> EnsureSettings ()
        {
            // a lot is going on here:
            //      5 minute lock-out so settings are only ever updated every 5 minutes.
            //      thrown exceptions require different actions.
            //      <dataLoaded> will be true when it is safe to 'proceed'

            Loading = true;
            var dataLoaded = false;
            try
            {
                // Example: settings retrieved at 10:00 are reused at 10:04 and fetched again at
                // 10:06; with no timestamp at all, settings are always fetched.
                if (   !SettingsService.LastRetrieved.HasValue
                    || SettingsService.LastRetrieved.Value.AddMinutes(5) < DateTime.Now)
                {
                    await SettingsService.RetrieveSettingsAsync();
                }

                if (SettingsService.ForceUpdate || !SettingsService.IsLive)
                {
                    // The leading slash makes this an absolute navigation. Returning false stops
                    // the caller from navigating, and the finally block still clears Loading.
                    await NavigationService.NavigateAsync("/MaintenancePage");
                    return false;
                }

                // Voter data is reloaded only for a logged-in user whose data is missing or more
                // than 30 minutes old.
                if (IsLoggedIn && (!VoterDataService.LastRetrieved.HasValue || VoterDataService.LastRetrieved.Value.AddMinutes(30) < DateTime.Now))
                    await VoterDataService.LoadPersisted();

                dataLoaded = true;
            }
            catch (NotFoundException)
            {
                // The persisted voter was not found, so the stored login is discarded and the page
                // falls back to the logged-out state.
                await VoterDataService.ClearVoter();
                IsLoggedIn = false;
                FirstName = null;
            }
            catch (NetworkException)
            {
                AlertHelper.NetworkError();
            }
            catch (BELSARIX.Infrastructure.NotLiveException)
            {
                await NavigationService.NavigateAsync("/MaintenancePage");
            }
            catch (Exception e)
            {
                // Other failures are only reported to analytics, with no alert, and the caller
                // gets false.
                await AnalyticsService.TrackError(e);
            }
            finally
            {
                Loading = false;
            }

            return dataLoaded;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Not awaited. When Initialize has already started EnsureSettings, Loading is true and
            // this second refresh is skipped.
            if (!Loading)
                EnsureSettings ();
        }
    }
}
