// Stand-in for Prism.Navigation: parameters, view model events and a page navigation service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        object this[string key] { get; }
        T GetValue<T>(string key);
    }

    public class NavigationParameters : INavigationParameters, IEnumerable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values[key] = value;

        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Prism's GetValue also tries to convert a stored value to T; this stub returns default
        /// unless the value already is a T.
        /// </summary>
        public T GetValue<T>(string key) => this[key] is T value ? value : default;

        public IEnumerator GetEnumerator() => _values.GetEnumerator();
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        /// <summary>
        /// Prism's NavigateAsync and GoBackAsync return a Task&lt;INavigationResult&gt; that
        /// carries success or the exception; here they return a plain Task, and a failure only
        /// reaches standard error.
        /// </summary>
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task GoBackAsync();
    }

    // Navigates from the page it is bound to (null: from the application, always from the root).
    class PageNavigationService : INavigationService
    {
        private readonly IUnityContainer _container;
        private readonly Page _page;

        public PageNavigationService(IUnityContainer container, Page page)
        {
            _container = container;
            _page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        public Task NavigateAsync(string name, INavigationParameters parameters) =>
            name == null ? Task.CompletedTask : Run(() => Navigate(name, parameters ?? new NavigationParameters()));

        public Task GoBackAsync() => Run(GoBack);

        // Like Prism, a failed navigation is reported and never thrown to the caller.
        private static async Task Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        private async Task Navigate(string name, INavigationParameters parameters)
        {
            var app = Application.Current;
            var segments = PageUtilities.Segments(name);
            var created = new List<Page>();
            var flyout = PageUtilities.Ancestor<FlyoutPage>(_page);
            if (name.StartsWith("/") || _page == null)
            {
                var removed = PageUtilities.Stack(app);
                var page = await Build(segments, parameters, created);
                while (app.MainPage?.Navigation.ModalStack.Count > 0)
                    await app.MainPage.Navigation.PopModalAsync(false);
                app.MainPage = page;
                removed.ForEach(p => PageUtilities.Remove(p, parameters));
            }
            else if (segments[0] == "..")
            {
                var navigationPage = (NavigationPage)_page.Parent;
                await navigationPage.PushAsync(await Build(segments.Skip(1), parameters, created), false);
                navigationPage.Navigation.RemovePage(_page);
                PageUtilities.Remove(_page, parameters);
            }
            else if (flyout != null && (flyout == _page || flyout.GetType().Name == segments[0]))
            {
                var detail = flyout.Detail;
                flyout.Detail = await Build(flyout == _page ? segments : segments.Skip(1), parameters, created);
                flyout.IsPresented = false;
                PageUtilities.Remove(detail, parameters);
            }
            else
            {
                var page = await Build(segments, parameters, created);
                (_page.BindingContext as INavigationAware)?.OnNavigatedFrom(parameters);
                if (_page.Parent is NavigationPage navigationPage)
                    await navigationPage.PushAsync(page, false);
                else
                    await app.MainPage.Navigation.PushModalAsync(page, false);
            }
            created.ForEach(p => (p.BindingContext as INavigationAware)?.OnNavigatedTo(parameters));
        }

        // Builds a chain such as MasterPage/NavigationPage/X: each page holds the one after it.
        private async Task<Page> Build(IEnumerable<string> segments, INavigationParameters parameters, List<Page> created)
        {
            var name = segments.First();
            var page = (Page)_container.Resolve<object>(name);
            // Prism can also wire a view model by naming convention when none was registered; this
            // stub sets a BindingContext only for a page registered with a view model type.
            if (_container.IsRegistered<Type>(name))
            {
                var navigationService = new DependencyOverride<INavigationService>(new PageNavigationService(_container, page));
                page.BindingContext = _container.Resolve(_container.Resolve<Type>(name), navigationService);
                (page.BindingContext as IInitialize)?.Initialize(parameters);
                created.Add(page);
            }
            if (!segments.Skip(1).Any())
                return page;
            var next = await Build(segments.Skip(1), parameters, created);
            if (page is NavigationPage navigationPage)
                await navigationPage.PushAsync(next, false);
            else
                ((FlyoutPage)page).Detail = next;
            return page;
        }

        // Pops the bound page from its NavigationPage, or else the top modal page.
        private async Task GoBack()
        {
            var root = Application.Current.MainPage;
            Page popped;
            if (_page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                popped = await navigationPage.PopAsync(false);
            else if (root.Navigation.ModalStack.Count > 0)
                popped = await root.Navigation.PopModalAsync(false);
            else
                return;
            var parameters = new NavigationParameters();
            PageUtilities.Remove(popped, parameters);
            var shown = PageUtilities.Leaf(root.Navigation.ModalStack.LastOrDefault() ?? root);
            (shown.BindingContext as INavigationAware)?.OnNavigatedTo(parameters);
        }
    }
}
