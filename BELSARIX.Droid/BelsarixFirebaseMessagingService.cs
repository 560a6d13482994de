/*
 * Receives Firebase Cloud Messaging events as an Android service: token refreshes and incoming
 * messages. The constructor stores itself in the base class's static _instance so a later
 * Initialize call can run CheckNewToken on it; both share the static Storage, TraceService and
 * AnalyticsService that Initialize sets. A new token differing from the stored push token is
 * reported to analytics, not saved. Incoming messages become a local notification on the channel
 * that AndroidMessagingService creates.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using AndroidX.Core.App;
using Firebase.Messaging;
using BELSARIX.Services;
using Unity;

namespace BELSARIX.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class BelsarixFirebaseMessagingService : FirebaseMessagingServiceInitializer
    {
        #region Fields -

        // Set only by OnNewToken; when Initialize triggers CheckNewToken before any token arrived,
        // both are still unset and no comparison happens.
        private string _token = null;
        private bool _onNewTokenCalled = false;
        #endregion Fields

        #region Constructors -

        // Android creates this service, possibly before or after Initialize; the static hand-off
        // lets the token check run whichever comes second.
        public BelsarixFirebaseMessagingService()
        {
            FirebaseMessagingServiceInitializer._instance = this;
            // The null-conditional call is needed because Initialize may not have set the static
            // services yet.
            FirebaseMessagingServiceInitializer.TraceService?.Trace($"MyFirebaseMessagingService.ctor");
        }

        #endregion Constructors

        #region Methods -

        public override void OnNewToken(string token)
        {
            _token = token;
            _onNewTokenCalled = true;
            this.CheckNewToken();
        }

        // Does nothing unless Initialize has supplied storage. When both tokens exist and differ,
        // an exception carrying both in Data is sent to analytics and never thrown.
        protected async override void CheckNewToken()
        {
            if(_onNewTokenCalled)
                FirebaseMessagingServiceInitializer.TraceService?.Trace($"OnNewToken called: {_token?.Substring(0, 25) ?? "[No Token]"}");
            var storageService = FirebaseMessagingServiceInitializer.Storage;
            if (storageService != null)
            {
                try
                {
                    var storedToken = storageService.PushToken;
                    if (storedToken != null && _token != null && storedToken != _token)
                    {
                        var error = new Exception($"OnNewToken disagrees with stored one.");
                        error.Data.Add("New Token", _token);
                        error.Data.Add("Stored Token", storedToken);
                        await FirebaseMessagingServiceInitializer.AnalyticsService.TrackError(error);
                    }
                }
                catch(Exception exc)
                {
                    // The new token is attached to whatever failed before it is reported.
                    exc.Data.Add("New Token", _token);
                    await FirebaseMessagingServiceInitializer.AnalyticsService.TrackError(exc);
                }
            }
        }

        // Uses the notification body first, then a data entry named message, and otherwise throws
        // so the catch reports the unexpected shape; failures go to analytics instead of leaving
        // the service.
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                FirebaseMessagingServiceInitializer.TraceService?.Trace($"Message from: {message.From}");

                var notification = message.GetNotification();
                if (notification != null)
                {
                    var messageBody = notification.Body;
                    SendNotification(messageBody);
                }
                else if (message.Data.ContainsKey("message"))
                {
                    var messageBody = message.Data["message"];
                    SendNotification(messageBody);
                }
                else
                {
                    throw new ApplicationException("Unexpected notification data structure.");
                }
            }
            catch(Exception exc)
            {
                FirebaseMessagingServiceInitializer.AnalyticsService?.TrackError(exc);
            }
        }

        private void SendNotification(string message)
        {
            // Tapping opens MainActivity; ClearTop closes activities above an existing instance,
            // and OneShot lets the pending intent fire once.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            // This channel id must be the one AndroidMessagingService created, or the notification
            // has no channel on API 26 and later.
            var notificationBuilder = new NotificationCompat.Builder(this, App.FCM_CHANNEL_ID);
            notificationBuilder.SetSmallIcon(Resource.Drawable.ic_MessagePending)
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManager.FromContext(this);
            // The fixed id 0 makes each new message replace the previous notification instead of
            // adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }

        #endregion Methods
    }
}
