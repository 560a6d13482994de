/*
 * Registers the Android implementations of the shared service interfaces as single instances in
 * the Unity container, handing the context from construction to the messaging and calendar
 * services.
 */
using Android.Content;
using BELSARIX.Services;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Unity;

namespace BELSARIX.Droid
{
    public class AndroidPlatformInitializer : IPlatformInitializer
    {
        private Context _contentContext;
        public AndroidPlatformInitializer(Context context)
        {
            _contentContext = context;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // GetContainer exposes the Unity container so RegisterInstance can be used; each
            // service object is created once here and the same object is resolved every time.
            var container = containerRegistry.GetContainer();
            container.RegisterInstance<IPlatformProperties>(new AndroidPlatformProperties());
            container.RegisterInstance<IMessagingService>(new AndroidMessagingService(_contentContext));
            container.RegisterInstance<ICalendarService>(new AndroidCalendarService(_contentContext));
            container.RegisterInstance<IFirebaseInitializer>(new FirebaseMessagingServiceInitializer());
        }
    }
}
