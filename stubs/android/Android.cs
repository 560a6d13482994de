// Stand-in for the Android SDK types the head uses: activities, services, contexts, intents, notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }

    public class Activity : Context
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
    }

    public class Service : Context { }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel
    {
        /// <summary>
        /// Name and importance are dropped; only the id is kept.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;

        public string Id { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        internal string ChannelId, ContentText;
    }

    /// <summary>Shows (prints) a notification only when its channel exists, as Android 8 and later do.</summary>
    public class NotificationManager
    {
        internal static NotificationManager Device = new NotificationManager();

        public IList<NotificationChannel> NotificationChannels { get; } = new List<NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Device;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // An existing id keeps its first channel unchanged, where Android updates that
            // channel's name and description.
            if (!NotificationChannels.Any(c => c.Id == channel.Id))
                NotificationChannels.Add(channel);
        }

        /// <summary>
        /// Ignores the id, so each call prints, where Android replaces a shown notification of the
        /// same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (NotificationChannels.Any(c => c.Id == notification.ChannelId))
                AndroidDevice.Print($"Notification: {notification.ContentText}");
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824 }

    public class PendingIntent
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Any other service name gives null here, unlike Android.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? App.NotificationManager.Device : null;
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 67108864 }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { }

        public Intent AddFlags(ActivityFlags flags) => this;
    }

    public class ContentValues
    {
        internal Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value.ToString();
        public void Put(string key, long value) => Values[key] = value.ToString();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { O = 26, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API 33 whatever the host, so version checks for O and later always pass.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Android.App.Notification _notification = new Android.App.Notification();

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            /// <summary>
            /// Icon, auto-cancel, timestamp and tap intent are ignored; only channel and text are
            /// kept.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetContentIntent(Android.App.PendingIntent intent) => this;
            public Android.App.Notification Build() => _notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat { }
}
