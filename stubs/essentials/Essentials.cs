// Stand-in for the Android build of Xamarin.Essentials: names, signatures and enum values as in the served package.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Host;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// A fixed version string here; Xamarin.Essentials reads the installed app's version.
        /// </summary>
        public static string VersionString => "1.0";
    }

    public static class Launcher
    {
        /// <summary>The device opens tel: in the dialer, mailto: in mail and anything else in the browser.</summary>
        public static Task OpenAsync(Uri uri)
        {
            var app = uri.Scheme == "tel" ? "Dialer" : uri.Scheme == "mailto" ? "Mail" : "Browser";
            AndroidDevice.Print($"{app}: {uri}");
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>Denied until requested; the device grants every request.</summary>
        public class BasePlatformPermission : BasePermission
        {
            static readonly HashSet<Type> Granted = new HashSet<Type>();

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Granted.Contains(GetType()) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public override Task<PermissionStatus> RequestAsync()
            {
                Granted.Add(GetType());
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class CalendarRead : BasePlatformPermission { }

        public class CalendarWrite : BasePlatformPermission { }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _platform;

        DevicePlatform(string platform) => _platform = platform;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _platform == other._platform;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _platform?.GetHashCode() ?? 0;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Platform
    {
        /// <summary>
        /// Empty in this stub; Xamarin.Essentials' Init keeps the activity and sets up the platform
        /// state its other APIs rely on.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }

        /// <summary>
        /// Empty in this stub; in Xamarin.Essentials this hands the Android result back to the
        /// pending permission request.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
