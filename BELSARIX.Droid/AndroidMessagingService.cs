/*
 * Checks whether Google Play services can be used and, if so, creates the notification channel
 * that pushed messages are posted to. RegisterForNotifications calls IsPlayServicesAvailable,
 * treats an empty string as available, and only then calls CreateNotificationChannel; any other
 * string is traced and false is returned. TraceService is filled by the Unity container through
 * the Dependency attribute and is used without a null check in both public methods.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BELSARIX.Services;
using Xamarin.Essentials;
using Unity;

namespace BELSARIX.Droid
{
    public class AndroidMessagingService : IMessagingService
    {
        [Dependency]
        public ITraceService TraceService { get; set; }

        /// <summary>
        /// Used for the Play services check and to reach the notification manager.
        /// </summary>
        private Context _context;

        public AndroidMessagingService(Context context) : base()
        {
            _context = context;
        }

        public bool RegisterForNotifications()
        {
            string availabilityError = IsPlayServicesAvailable();
            if (availabilityError == string.Empty)
                this.CreateNotificationChannel();
            else
                this.TraceService.Trace($"Play availability: {availabilityError}");
            
            return availabilityError == string.Empty;
        }

        /// <summary>
        /// Returns an empty string when services are available, the library's error text when the
        /// problem is user-resolvable, and a fixed message otherwise; the trace always records the
        /// library's text for the result code.
        /// </summary>
        public string IsPlayServicesAvailable()
        {
            string errorMessage = string.Empty;
            int result = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(_context);
            if (result != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(result))
                {
                    errorMessage = GoogleApiAvailability.Instance.GetErrorString(result);
                }
                else
                {
                    errorMessage = "Device not supported.";
                }
                TraceService.Trace($"Play availability: {GoogleApiAvailability.Instance.GetErrorString(result)}");
            }
            else
            {
                TraceService.Trace("Android play service available.");
            }
            return errorMessage;
        }

        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26.
                return;
            }

            // This id must match the channel id used when notifications are built in
            // BelsarixFirebaseMessagingService.
            NotificationChannel channel = new NotificationChannel(App.FCM_CHANNEL_ID, "GeauxVoteChannel", NotificationImportance.Default)
            { Description = string.Empty };
            // Creating a channel whose id already exists does not add a second one, so repeated
            // registration keeps a single channel.
            NotificationManager notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
