/*
 * Launcher activity, locked to portrait, that initialises Xamarin.Essentials and Xamarin.Forms and
 * starts the shared App with the Android platform initializer.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace BELSARIX.Droid
{
    /// <summary>
    /// Handling screen size and orientation changes itself stops Android recreating the activity,
    /// and with it the Forms app, on those changes.
    /// </summary>
    [Activity(Label = "Geaux Vote", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The tab and toolbar layouts must be set before base.OnCreate, which uses them when
            // building the Forms activity.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // The activity is the Context the initializer passes on to the messaging and calendar
            // services.
            LoadApplication(new App(new AndroidPlatformInitializer(this)));
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwards permission results to Essentials so its pending permission requests can
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
