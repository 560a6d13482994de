/*
 * Backs the main menu. Each command either navigates inside the app by page path or opens an
 * external page whose URL comes from the settings service, and every action runs through Try.
 * Initialize copies the data service's SearchedBoth flag. That flag decides whether Notifications
 * leads to the notifications page or to the page saying they are unavailable. Logout clears the
 * stored voter and then rebuilds navigation from the main page.
 */
using System.Threading.Tasks;
using System.Windows.Input;

using Prism.Navigation;

using Unity;

using BELSARIX.Services;
using BELSARIX.Infrastructure;

namespace BELSARIX.ViewModels
{
    public class MasterViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds a copy of VoterDataService.SearchedBoth taken in Initialize. Later changes in the
        /// service are not seen until Initialize runs again.
        /// </summary>
        private bool _searchedBoth;

        [Dependency]
        public ISettingsService SettingsService { private get; set; }

        public bool SearchedBoth
        {
            get { return _searchedBoth; }
            set
            {
                _searchedBoth = value;
                RaisePropertyChanged();
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // This is the only place the flag is refreshed.
            SearchedBoth = VoterDataService.SearchedBoth;
        }

        /// <summary>
        /// Paths without a leading slash navigate relative to the current page. Paths that start
        /// with "/" (such as "/MainPage" and "/MaintenancePage") replace the whole navigation
        /// stack.
        /// </summary>
        public ICommand Ballot => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/BallotPage")));
        public ICommand PollingLocation => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/LocationTypePage")));
        /// <summary>
        /// new Uri throws if the settings value is null or not an absolute URI. That exception is
        /// raised inside the delegate passed to Try.
        /// </summary>
        public ICommand RequestBallot => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.RequestBallotUrl))));
        public ICommand CheckAbsentee => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.CheckAbsenteeUrl))));
        public ICommand CheckProvisional => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.CheckProvisionalUrl))));
        public ICommand Districts => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/DistrictsPage")));
        public ICommand ElectedOfficials => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/OfficialsPage")));
        public ICommand ElectionCalendar => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/ElectionCalendarPage")));
        public ICommand ElectionResults => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.ResultsUrl))));
        public ICommand Information => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/VoterDetailPage")));
        public ICommand ChangeRegistration => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.VoterRegistrationUrl))));
        public ICommand Registrar => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/RegistrarPage")));
        public ICommand Notifications => new AsyncCommand(() => Try(LoadNotifications));
        public ICommand FullWebsite => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.FullWebsiteUrl))));
        public ICommand PrivacyPolicy => new AsyncCommand(() => Try(() => OpenExternalUri(new System.Uri(SettingsService.PrivacyPolicyUrl))));
        public ICommand Logout => new AsyncCommand(() => Try(async () =>
            {
                // The voter is cleared first, so the stored voter is gone before the absolute
                // navigation builds the main page.
                await VoterDataService.ClearVoter();
                await NavigationService.NavigateAsync("/MainPage");
            }));
        public ICommand ShowDebugLog => new AsyncCommand(() => Try(() => NavigationService.NavigateAsync("NavigationPage/DebugPage")));

        /// <summary>
        /// Without SearchedBoth, the user goes straight to the unavailable page and no server call
        /// is made. Otherwise the server is queried first: that refresh updates the locally stored
        /// copy that NotificationsViewModel reads with goToServer false when it starts.
        /// </summary>
        private async Task LoadNotifications()
        {
            if (!SearchedBoth)
            {
                await NavigationService.NavigateAsync("NavigationPage/NotificationsUnavailablePage");
                return;
            }

            Loading = true;
            try
            {
                try
                {
                    await VoterDataService.GetSubscriptionInfo(goToServer: true);
                }
                catch (NotLiveException)
                {
                    // The return skips the final navigation to the notifications page. The finally
                    // block still clears Loading.
                    await NavigationService.NavigateAsync("/MaintenancePage");
                    return;
                }
            }
            finally
            {
                // This also runs when an exception other than NotLiveException escapes to Try.
                Loading = false;
            }

            // Reached only after a successful refresh.
            await NavigationService.NavigateAsync("NavigationPage/NotificationsPage");
        }
    }
}
