// Stand-in for Prism.Common: URI segments and the page tree the navigation service walks.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        public static string[] Segments(string uri) => uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        public static T Ancestor<T>(Element element) where T : Element =>
            element == null || element is T ? (T)element : Ancestor<T>(element.Parent);

        // The page shown inside a page: the top of a NavigationPage, the detail of a FlyoutPage.
        public static Page Leaf(Page page) =>
            page is NavigationPage navigationPage ? Leaf(navigationPage.CurrentPage)
            : page is FlyoutPage flyout ? Leaf(flyout.Detail)
            : page;

        // The application's pages: modal pages from the top, then the main page.
        public static List<Page> Stack(Application app) =>
            app.MainPage == null ? new List<Page>() : app.MainPage.Navigation.ModalStack.Reverse().Append(app.MainPage).ToList();

        // Tells every view model in a removed page that it was left and destroyed, innermost first.
        public static void Remove(Page page, INavigationParameters parameters)
        {
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                    Remove(child, parameters);
                return;
            }
            if (page is FlyoutPage flyout)
                Remove(flyout.Detail, parameters);
            (page.BindingContext as INavigationAware)?.OnNavigatedFrom(parameters);
            (page.BindingContext as IDestructible)?.Destroy();
        }
    }
}
