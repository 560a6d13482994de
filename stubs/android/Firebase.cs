// Stand-in for Play services and Firebase messaging: services available, one token per device, pushed messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Android.Content;
using Android.Host;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports success, whatever the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => $"Connection result {errorCode}";
    }
}

namespace Android.Gms.Tasks
{
    public class Task
    {
        internal Task(object result) => Result = result;

        internal object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Awaiting completes at once with the stored result, unlike a real Play services task.
        /// </summary>
        public static System.Runtime.CompilerServices.TaskAwaiter<object> GetAwaiter(this Gms.Tasks.Task task) =>
            System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(Token);

        /// <summary>Made once per device; when it is made, the app's messaging service gets it through OnNewToken.</summary>
        internal static string Token
        {
            get
            {
                var file = AndroidDevice.File("firebase-token");
                if (!File.Exists(file))
                {
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                    File.WriteAllText(file, token);
                    AndroidDevice.MainThread.Post(_ => AndroidDevice.Service.OnNewToken(token), null);
                }
                return File.ReadAllText(file);
            }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        internal RemoteMessage(IDictionary<string, string> data) => Data = data;

        public string From => "device";
        public IDictionary<string, string> Data { get; }

        /// <summary>
        /// Always null, so pushed messages are data-only and carry no notification body.
        /// </summary>
        public Notification GetNotification() => null;

        public class Notification
        {
            public string Body { get; }
        }
    }
}
