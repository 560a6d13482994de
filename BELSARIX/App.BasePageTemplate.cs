/*
 * Builds a shared page template for the Prism application: a single-row white grid where a
 * scrolling content presenter and a loading spinner share one cell, driven by template bindings to
 * the page's BindingContext. Static helpers send the app to the main page through the app's
 * navigation service.
 */
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Unity.Lifetime;
using Xamarin.Forms;
using System.Net.NetworkInformation;
using System.Net.Http;
using BELSARIX.Controls;
using BELSARIX.ViewModels;
using BELSARIX.Views;
using Newtonsoft.Json;
using BELSARIX.Models;
using Newtonsoft.Json.Linq;

namespace BELSARIX
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Not assigned here, so it holds 0 until written.
        /// </summary>
        public static double STATUS_BAR_HEIGHT;
        public static double NAV_BAR_HEIGHT = 60;

        // Goes to the login page
        public static void GoToLoginPage()
        {
            NavigateToLoginPage();

            return;

        }

        /// <summary>
        /// The leading slash makes this an absolute Prism navigation, which replaces the navigation
        /// stack. The returned task is not awaited.
        /// </summary>
        public static void NavigateToLoginPage()
        {
            ((App)Current).NavigationService.NavigateAsync("/MainPage");
        }

        // Page template: a scrolling content area, with a spinner while loading
        internal static object BuildBasePageTemplate()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 0);

            // Enter actions run when the bound value changes to match, so the same flag must leave
            // "True" before it can fire again.
            var scrollToTopTrigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = new TemplateBinding("BindingContext.ScrollToTop"),
                Value = "True"
            };
            scrollToTopTrigger.EnterActions.Add(new ScrollTriggerAction { Position = 0 });
            scrollView.Triggers.Add(scrollToTopTrigger);

            var scrollToBottomTrigger = new DataTrigger(typeof(ScrollView))
            {
                Binding = new TemplateBinding("BindingContext.ScrollToBottom"),
                Value = "True"
            };
            scrollToBottomTrigger.EnterActions.Add(new ScrollTriggerAction { Position = 1 });
            scrollView.Triggers.Add(scrollToBottomTrigger);

            scrollView.Content = new ContentPresenter
            {
                Padding = new Thickness(12, 10, 12, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.Children.Add(scrollView);

            // Placed in the same row and added after the scroll view, so the frame draws over the
            // content.
            var spinnerFrame = new Frame();
            Grid.SetRow(spinnerFrame, 0);
            // The indexer throws if no "SpinnerFrame" resource exists in the application
            // resources.
            spinnerFrame.Style = (Style)Current.Resources["SpinnerFrame"];
            spinnerFrame.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.Loading"));

            var spinner = new ActivityIndicator();
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, new TemplateBinding("BindingContext.Loading"));
            spinnerFrame.Content = spinner;
            grid.Children.Add(spinnerFrame);

            return grid;
        }
    }
}
