/*
 * Fills the app's resources with converters, colors, font sizes, styles and templates.
 */
using BELSARIX.Controls;
using BELSARIX.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BELSARIX
{
    public partial class App
    {
        /// <summary>
        /// Later styles read earlier entries through Resources[...], so those entries must be added
        /// first.
        /// </summary>
        private void InitializeComponent()
        {
            // Converters
            Resources.Add("Negate", new NegateBooleanConverter());
            Resources.Add("NotEmpty", new NotEmptyConverter());
            Resources.Add("SelectedItem", new SelectedItemConverter());
            Resources.Add("Lowercase", new LowercaseConverter());

            // Colors
            Resources.Add("AppBackgroundColor", Color.FromHex("#1F3960"));
            Resources.Add("AppHighlightColor", Color.FromHex("#F3BC4A"));
            Resources.Add("PanelBackground", Color.FromHex("#55FFFFFF"));
            Resources.Add("SeparatorColor", Color.Gray);
            Resources.Add("CalendarButtonDefault", Color.Gray);
            Resources.Add("PlaceholderColor", Color.FromHex("#909090"));
            Resources.Add("CalendarButtonHighlight", Color.FromHex("#165AB9"));
            Resources.Add("ActiveVoterColor", Color.Green);
            Resources.Add("InactiveVoterColor", Color.FromHex("#B91111"));

            // Font sizes
            Resources.Add("MicroFont", 12d);
            Resources.Add("SmallFont", 14d);
            Resources.Add("NormalFont", 16d);
            Resources.Add("TileFont", 16d);
            Resources.Add("LargeFont", 18d);
            Resources.Add("SuperLargeFont", 20d);
            Resources.Add("CalendarDayFont", 30d);

            // Spinner frame
            var spinnerFrame = new Style(typeof(Frame));
            spinnerFrame.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            spinnerFrame.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            spinnerFrame.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#77E6B44B") });
            spinnerFrame.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#ABAAAAAA") });
            spinnerFrame.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 8f });
            spinnerFrame.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(5d) });
            spinnerFrame.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = false });
            Resources.Add("SpinnerFrame", spinnerFrame);

            // Templates
            var groupHeaderTemplate = new ControlTemplate();
            var groupHeaderLoader = new GroupHeaderTemplateLoader();
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, this };
            groupHeaderLoader.root = this;
            ((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            Resources.Add("GroupHeaderTemplate", groupHeaderTemplate);

            var collectionItemTemplate = new ControlTemplate();
            var collectionItemLoader = new CollectionItemTemplateLoader();
            collectionItemLoader.parentValues = new object[] { collectionItemTemplate, this };
            collectionItemLoader.root = this;
            ((IDataTemplate)collectionItemTemplate).LoadTemplate = collectionItemLoader.LoadDataTemplate;
            Resources.Add("CollectionItemTemplate", collectionItemTemplate);

            var loginPageTemplate = new ControlTemplate();
            var loginPageLoader = new LoginPageTemplateLoader();
            loginPageLoader.parentValues = new object[] { loginPageTemplate, this };
            loginPageLoader.root = this;
            ((IDataTemplate)loginPageTemplate).LoadTemplate = loginPageLoader.LoadDataTemplate;
            Resources.Add("LoginPageTemplate", loginPageTemplate);

            var basePageTemplate = new ControlTemplate();
            var basePageLoader = new BasePageTemplateLoader();
            basePageLoader.parentValues = new object[] { basePageTemplate, this };
            basePageLoader.root = this;
            ((IDataTemplate)basePageTemplate).LoadTemplate = basePageLoader.LoadDataTemplate;
            Resources.Add("BasePageTemplate", basePageTemplate);

            // Navigation page
            var navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.HasNavigationBarProperty, Value = true });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.White });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = Resources["AppBackgroundColor"] });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BackButtonTitleProperty, Value = "" });
            Resources.Add(navigationPageStyle);

            // Content page
            var contentPageStyle = new Style(typeof(ContentPage)) { ApplyToDerivedTypes = true };
            contentPageStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["AppBackgroundColor"] });
            Resources.Add(contentPageStyle);

            // Region line
            var regionLine = new Style(typeof(BoxView));
            regionLine.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 5d });
            regionLine.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = Resources["AppHighlightColor"] });
            Resources.Add("RegionLine", regionLine);

            // Buttons
            var buttonBoldTrigger = new Trigger(typeof(Button)) { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold };
            buttonBoldTrigger.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "LatoBold" });
            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Triggers.Add(buttonBoldTrigger);
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "Lato" });
            Resources.Add(buttonStyle);

            // Tiles
            var tileRows = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(5d) },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = new GridLength(2d, GridUnitType.Star) }
            };
            var tileGrid = new Style(typeof(Grid));
            tileGrid.Setters.Add(new Setter { Property = Grid.RowDefinitionsProperty, Value = tileRows });
            tileGrid.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 0d });
            tileGrid.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["PanelBackground"] });
            tileGrid.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 113d });
            tileGrid.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 113d });
            Resources.Add("TileGrid", tileGrid);

            var tileLabel = new Style(typeof(Label));
            tileLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            tileLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            tileLabel.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 0.9 });
            tileLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(3d, 0d, 3d, 0d) });
            tileLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("TileFont") });
            Resources.Add("TileLabel", tileLabel);

            // Calendar button
            var calendarButton = new Style(typeof(Button));
            calendarButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["CalendarButtonDefault"] });
            calendarButton.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(8d, 0d) });
            calendarButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            calendarButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            calendarButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new DynamicResource("SmallFont") });
            calendarButton.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 10 });
            Resources.Add("CalendarButton", calendarButton);

            // Default button
            var defaultButton = new Style(typeof(Button));
            defaultButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resources["AppBackgroundColor"] });
            defaultButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            defaultButton.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(4d, 0d, 4d, 0d) });
            defaultButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 400d });
            defaultButton.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            defaultButton.Setters.Add(new Setter { Property = Button.TextTransformProperty, Value = TextTransform.Uppercase });
            defaultButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new DynamicResource("NormalFont") });
            Resources.Add("DefaultButton", defaultButton);

            // Entries
            var entryBase = new Style(typeof(Entry));
            entryBase.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            entryBase.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = Color.Black });
            entryBase.Setters.Add(new Setter { Property = Entry.PlaceholderColorProperty, Value = Resources["PlaceholderColor"] });
            entryBase.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = new DynamicResource("NormalFont") });
            Resources.Add("EntryBase", entryBase);

            var validatingEntryStyle = new Style(typeof(ValidatingEntry)) { BasedOn = (Style)Resources["EntryBase"] };
            Resources.Add(validatingEntryStyle);

            var zipCodeEntryStyle = new Style(typeof(ZipCodeEntry)) { BasedOn = (Style)Resources["EntryBase"] };
            Resources.Add(zipCodeEntryStyle);

            var notificationEntry = new Style(typeof(ValidatingEntry)) { BasedOn = (Style)Resources["EntryBase"] };
            notificationEntry.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#EEEEEE") });
            Resources.Add("NotificationEntry", notificationEntry);

            // Label button
            var labelButton = new Style(typeof(Button));
            labelButton.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            labelButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            labelButton.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new DynamicResource("NormalFont") });
            labelButton.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            Resources.Add("LabelButton", labelButton);

            // Menu buttons
            var menuButtonBase = new Style(typeof(Button));
            menuButtonBase.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            menuButtonBase.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            menuButtonBase.Setters.Add(new Setter { Property = Button.ContentLayoutProperty, Value = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 12d) });
            menuButtonBase.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            menuButtonBase.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new DynamicResource("NormalFont") });
            Resources.Add("MenuButtonBase", menuButtonBase);

            var menu = new Style(typeof(Button)) { BasedOn = (Style)Resources["MenuButtonBase"] };
            menu.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            menu.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            menu.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(5d, 0d, 2d, 0d) });
            Resources.Add("Menu", menu);

            var goNext = new Style(typeof(Button)) { BasedOn = (Style)Resources["MenuButtonBase"] };
            goNext.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
            goNext.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
            goNext.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(1d, 0d, 2d, 0d) });
            Resources.Add("GoNext", goNext);

            // Border frame
            var borderFrameStyle = new Style(typeof(BorderFrame));
            borderFrameStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d, 6d, 0d, 0d) });
            Resources.Add(borderFrameStyle);

            // Labels
            var labelBoldTrigger = new Trigger(typeof(Label)) { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold };
            labelBoldTrigger.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "LatoBold" });
            var labelStyle = new Style(typeof(Label));
            labelStyle.Triggers.Add(labelBoldTrigger);
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Lato" });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("NormalFont") });
            Resources.Add(labelStyle);

            // Activity indicator
            var activityIndicatorStyle = new Style(typeof(ActivityIndicator));
            activityIndicatorStyle.Setters.Add(new Setter { Property = ActivityIndicator.ColorProperty, Value = Color.White });
            Resources.Add(activityIndicatorStyle);

            // Links
            var link = new Style(typeof(Label));
            link.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Blue });
            Resources.Add("Link", link);

            var linkSpan = new Style(typeof(Span));
            linkSpan.Setters.Add(new Setter { Property = Span.TextColorProperty, Value = Color.Blue });
            Resources.Add("LinkSpan", linkSpan);
        }
    }
}
