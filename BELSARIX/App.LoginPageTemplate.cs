/*
 * Builds the visual frame used around login pages: a grid with a slanted gradient background, a
 * content slot, a thin environment-colour bar and an overlaid loading spinner. Colours, styles and
 * the converter come from application resources, so this must run after those resources are
 * loaded. The bar and spinner take their values from the hosting page's view model through
 * template bindings.
 */
using System;
using BELSARIX.Services;
using BELSARIX.ViewModels;
using BELSARIX.Views;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        private bool _connectionLostHandled = false;
        private INavigationService _navigationService;

        // Shared page frame: content area, environment colour bar and loading spinner.
        private static View BuildLoginPageTemplate()
        {
            // Each lookup below throws if its key is missing, and each cast throws if the stored
            // type differs.
            var resources = Application.Current.Resources;

            var grid = new Grid { RowSpacing = 0 };

            // Runs from the bottom-left corner towards a point 30% across the top, so the colour
            // bands slant.
            var background = new LinearGradientBrush
            {
                StartPoint = new Point(0, 1),
                EndPoint = new Point(0.3, 0)
            };
            background.GradientStops.Add(new GradientStop { Color = (Color)resources["AppHighlightColor"], Offset = 0f });
            background.GradientStops.Add(new GradientStop { Color = Color.FromRgb(218, 173, 77), Offset = 0.1f });
            background.GradientStops.Add(new GradientStop { Color = (Color)resources["AppBackgroundColor"], Offset = 0.4f });
            grid.Background = background;

            // Row 0 takes all height left after row 1's fixed 10 units.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

            var presenter = new ContentPresenter
            {
                Padding = new Thickness(10, 8, 10, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(presenter, 0);
            grid.Children.Add(presenter);

            var environmentBar = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(environmentBar, 1);
            // The path starts at BindingContext, so it reads the templated page's view model
            // rather than the page itself.
            environmentBar.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("BindingContext.EnvironmentColor"));
            environmentBar.SetBinding(VisualElement.IsVisibleProperty,
                new TemplateBinding("BindingContext.EnvironmentColor", converter: (IValueConverter)resources["NotEmpty"]));

            var debugLogTap = new TapGestureRecognizer();
            // Searches up the tree for an ancestor whose binding context is a MainViewModel;
            // without one, the tap has no command.
            debugLogTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("ShowDebugLog", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MainViewModel))));
            environmentBar.GestureRecognizers.Add(debugLogTap);
            grid.Children.Add(environmentBar);

            // Spans both rows and is added last, so it covers the content and the bar while
            // Loading is true.
            var spinnerFrame = new Frame();
            Grid.SetRow(spinnerFrame, 0);
            Grid.SetRowSpan(spinnerFrame, 2);
            spinnerFrame.Style = (Style)resources["SpinnerFrame"];
            spinnerFrame.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.Loading"));

            var spinner = new ActivityIndicator();
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, new TemplateBinding("BindingContext.Loading"));
            spinnerFrame.Content = spinner;
            grid.Children.Add(spinnerFrame);

            return grid;
        }
    }
}
