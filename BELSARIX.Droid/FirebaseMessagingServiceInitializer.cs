/*
 * Base of the Firebase messaging service that also serves as the IFirebaseInitializer registered
 * in the container. Initialize stores the shared services in static properties, visible to the
 * Android-created subclass instance, and if that instance exists asks it to check its token.
 * GetToken fetches the current registration token as a string.
 */
using Firebase.Messaging;
using Android.Gms.Extensions;
using System.Threading.Tasks;
using BELSARIX.Services;

namespace BELSARIX.Droid
{
    public class FirebaseMessagingServiceInitializer : FirebaseMessagingService, IFirebaseInitializer
    {
        #region Properties -
        protected static FirebaseMessagingServiceInitializer _instance;
        protected static IStorageService Storage { get; set; }
        protected static ITraceService TraceService { get; private set; }
        protected static IAnalyticsService AnalyticsService { get; private set; }
        #endregion Properties

        #region Methods -

        public void Initialize(IStorageService storageService, ITraceService traceService, IAnalyticsService analyticsService)
        {
            Storage = storageService;
            TraceService = traceService;
            AnalyticsService = analyticsService;
            if (_instance != null)
            {
                _instance.CheckNewToken();
            }
        }

        /// <summary>
        /// Empty here; the service subclass overrides it, and Initialize calls it only on the
        /// stored _instance.
        /// </summary>
        protected virtual void CheckNewToken() { }

        public async Task<string> GetToken()
        {
            var tokenResult = await FirebaseMessaging.Instance?.GetToken();
            // The token result is turned into a string; a null result stays null.
            return tokenResult?.ToString();
        }

        #endregion Methods
    }
}
