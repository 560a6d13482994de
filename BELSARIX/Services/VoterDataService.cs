/*
 * Client for the voter portal on behalf of one loaded voter. LoadVoter fetches the voter and
 * starts a fresh cache and subscription memo. Read calls go through Cached, which prefers fresh
 * data and falls back to stale data on network failure. Subscription calls post the voter id.
 * Every request passes through Send, which builds the URL and, on an HTTP failure, reloads
 * settings to decide between NotLiveException and rethrowing. The injected services must be set
 * before any call.
 */
using BELSARIX.Infrastructure;
using BELSARIX.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Unity;

namespace BELSARIX.Services
{
    /// <summary>
    /// The voter portal client for the voter signed in. The portal answers voter calls with an
    /// error status while it is not live; the settings then tell NotLiveException from a failure.
    /// </summary>
    public class VoterDataService : BaseHttpService, IVoterDataService
    {
        /// <summary>
        /// Base address; action names resolve relative to it.
        /// </summary>
        private Uri _apiUri;
        private Platform _platform;
        /// <summary>
        /// Replaced on each LoadVoter, so cached data never outlives the voter it was fetched for.
        /// It is null before the first load, so the cached reads need a loaded voter.
        /// </summary>
        private DataCache _cache;
        /// <summary>
        /// Memo of the last subscription answer, reset whenever the voter changes.
        /// </summary>
        private SubscriptionStatus _subscription;

        /// <summary>
        /// Unity property injection; these stay null if the service is not resolved through the
        /// container.
        /// </summary>
        [Dependency] public ISettingsService SettingsService { private get; set; }
        [Dependency] public IStorageService StorageService { private get; set; }
        [Dependency] public IFirebaseInitializer FirebaseInitializer { private get; set; }

        public VoterDataService(string apiUrl, Platform platform)
        {
            _apiUri = new Uri(apiUrl);
            _platform = platform;
        }

        public Voter Voter { get; private set; }
        public bool SearchedBoth { get; set; }
        public DateTime? LastRetrieved { get; private set; }

        /// <summary>
        /// Voter must be loaded; reading this while Voter is null throws NullReferenceException.
        /// </summary>
        private object VoterQuery => new { voterRegistrationId = Voter.VoterRegistrationId };

        public async Task LoadVoter(int voterRegistrationId, int? accessLogId)
        {
            // If the request throws, nothing below runs, so the previous voter, cache and memo
            // stay in place.
            Voter = await Send<Voter>("GetVoter", new { voterRegistrationId, accessLogId });
            _cache = new DataCache(SettingsService.MinCacheHours, SettingsService.MaxCacheHours);
            _subscription = null;
            LastRetrieved = DateTime.Now;
        }

        public void Persist()
        {
            // Requires a loaded Voter; SearchedBoth is saved alongside it so LoadPersisted can
            // restore it.
            StorageService.Persist(new LoginKey { VoterRegistrationId = Voter.VoterRegistrationId, FirstName = Voter.FirstName, SearchedBoth = SearchedBoth });
        }

        public async Task LoadPersisted()
        {
            // A key must have been persisted, because its fields are read without a null check.
            var key = StorageService.GetPersistedInfo();
            SearchedBoth = key.SearchedBoth;
            await LoadVoter(key.VoterRegistrationId, null);
        }

        public async Task ClearVoter()
        {
            Voter = null;
            LastRetrieved = null;
            _subscription = null;
            // The cache is null when no voter was ever loaded.
            _cache?.Clear();
            await StorageService.RemoveVoterKeys();
        }

        /// <summary>
        /// Calendar and registrar data are not voter-specific but still share the per-voter cache,
        /// so loading another voter refetches them.
        /// </summary>
        public Task<Ballot> GetBallot() => Cached(() => Send<Ballot>("GetBallot", VoterQuery));

        public Task<CalendarElection[]> GetCalendar() => Cached(() => Send<CalendarElection[]>("GetCalendar"));

        public Task<Registrar[]> GetAllRegistrars() => Cached(() => Send<Registrar[]>("GetAllRegistrars"));

        public Task<Offices> GetOfficesAndOfficials() => Cached(() => Send<Offices>("GetOfficesAndOfficials", VoterQuery));

        public async Task<SubscriptionStatus> GetSubscriptionInfo(bool goToServer)
        {
            // goToServer forces a refetch; otherwise the first call fetches and later calls reuse
            // the answer. A failed fetch keeps the earlier value.
            if (goToServer || _subscription == null)
                _subscription = await Send<SubscriptionStatus>("GetSubscriptionInfo", VoterQuery);
            return _subscription;
        }

        public Task<SubscriptionStatus> SubscribeEmail(string emailAddress) => Post<SubscriptionStatus>("SubscribeEmail", new { Voter.VoterRegistrationId, Contact = emailAddress });

        public Task<SubscriptionStatus> UnsubscribeEmail(string emailAddress) => Post<SubscriptionStatus>("UnsubscribeEmail", new { Voter.VoterRegistrationId, Contact = emailAddress });

        public Task<SubscriptionStatus> SubscribePhone(string phoneNumber) => Post<SubscriptionStatus>("SubscribePhone", new { Voter.VoterRegistrationId, Contact = phoneNumber });

        public Task<SubscriptionStatus> UnsubscribePhone(string phoneNumber) => Post<SubscriptionStatus>("UnsubscribePhone", new { Voter.VoterRegistrationId, Contact = phoneNumber });

        public async Task SubscribePush()
        {
            var token = await FirebaseInitializer.GetToken();
            // The token is checked before any network call, so a device without one fails with a
            // user-facing PushException and no inner exception.
            if (string.IsNullOrEmpty(token))
                throw new PushException("Push notifications are not available on this device yet. Please try again later.");

            int subscriptionId;
            try
            {
                // NotLiveException passes through unwrapped; any other failure becomes a
                // PushException carrying the cause as its inner exception.
                subscriptionId = await Post<int>("SubscribePush", new { Voter.VoterRegistrationId, Token = token, Platform = _platform.ToString() });
            }
            catch (Exception ex) when (!(ex is NotLiveException))
            {
                throw new PushException("Unable to subscribe to push notifications. Please try again later.", ex);
            }
            // Stored only after the portal returns an id, so a failed subscribe leaves the
            // previous token and id.
            StorageService.PushToken = token;
            StorageService.PushSubscriptionId = subscriptionId;
        }

        public async Task UnsubscribePush()
        {
            // The stored id is cleared only after the post succeeds; PushToken is left as it is.
            await Post<object>("UnsubscribePush", new { SubscriptionId = StorageService.PushSubscriptionId });
            StorageService.PushSubscriptionId = null;
        }

        /// <summary>
        /// Fresh data is used as is; stale data only when the portal cannot be reached.
        /// </summary>
        private async Task<T> Cached<T>(Func<Task<T>> fetch) where T : class
        {
            // TryGet returns true for fresh data. When it returns false it may still have filled
            // data with an expired entry, kept here as stale.
            T data = null;
            if (_cache.TryGet(ref data))
                return data;

            var stale = data;
            try
            {
                // A NetworkException with stale data returns the stale copy without touching the
                // cache. With no stale copy, or with any other exception, the error propagates.
                data = await fetch();
            }
            catch (NetworkException) when (stale != null)
            {
                return stale;
            }
            // Only successful fetches reach the cache, which resets the freshness of that data.
            _cache.Add(data);
            return data;
        }

        /// <summary>
        /// Posts carry their arguments in the body and send no query string.
        /// </summary>
        private Task<T> Post<T>(string action, object body) => Send<T>(action, null, HttpMethod.Post, body);

        private async Task<T> Send<T>(string action, object query = null, HttpMethod method = null, object body = null)
        {
            var url = new Uri(_apiUri, query == null ? action : BuildActionUri(action, query));
            try
            {
                return await SendRequestAsync<T>(url, method, requestData: body);
            }
            catch (HttpRequestException)
            {
                // A failure in RetrieveSettingsAsync propagates in place of the original
                // HttpRequestException.
                await SettingsService.RetrieveSettingsAsync();
                if (!SettingsService.IsLive)
                    throw new NotLiveException();
                // A bare throw rethrows the original HttpRequestException with its stack trace
                // when the portal is live.
                throw;
            }
        }
    }
}
