/*
 * Reports Android as the platform, the OS API level as its detail, and a fixed portal address for
 * emulator runs.
 */
using Android.OS;
using BELSARIX.Models;
using BELSARIX.Services;

namespace BELSARIX.Droid
{
    public class AndroidPlatformProperties : IPlatformProperties
    {
        public Platform Platform { get => Platform.Android; }

        public string PlatformDetail { get => Build.VERSION.SdkInt.ToString(); }
        
        public string EmulatorPortalAddress { get => "http://10.0.2.2:56637/"; }
    }
}
