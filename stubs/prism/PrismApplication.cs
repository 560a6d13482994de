// Stand-in for Prism.Unity.Forms: the application base, the platform initializer and the container registry.
using Prism.Ioc;
using Prism.Navigation;
using Unity;
using Unity.Injection;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IUnityContainer GetContainer();
        void RegisterForNavigation<TView>() where TView : Page;
        void RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer)
        {
            PlatformInitializer = initializer;
            Initialize();
            OnInitialized();
        }

        protected IPlatformInitializer PlatformInitializer { get; }

        protected INavigationService NavigationService { get; private set; }

        protected virtual void Initialize()
        {
            var container = new UnityContainer();
            NavigationService = new PageNavigationService(container, null);
            // Prism's Initialize also passes the registry to the platform initializer's
            // RegisterTypes; this one calls only the application's RegisterTypes and just stores
            // the initializer.
            RegisterTypes(new ContainerRegistry(container));
        }

        protected abstract void OnInitialized();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
    }

    // Pages are registered under their type name; a view model type under the same name as a Type.
    class ContainerRegistry : IContainerRegistry
    {
        private readonly IUnityContainer _container;

        public ContainerRegistry(IUnityContainer container)
        {
            _container = container;
        }

        public IUnityContainer GetContainer() => _container;

        public void RegisterForNavigation<TView>() where TView : Page
        {
            _container.RegisterType<object, TView>(typeof(TView).Name, new InjectionConstructor());
        }

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page
        {
            RegisterForNavigation<TView>();
            _container.RegisterInstance(typeof(TView).Name, typeof(TViewModel));
        }
    }
}
