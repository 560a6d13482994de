using Xamarin.Forms;

namespace BELSARIX
{
    /// <summary>
    /// The loaders InitializeComponent hands to its control templates; each builds its template's
    /// view tree.
    /// </summary>
    public partial class App
    {
        class LoginPageTemplateLoader
        {
            public object[] parentValues;
            public object root;

            public object LoadDataTemplate() => BuildLoginPageTemplate();
        }

        class BasePageTemplateLoader
        {
            public object[] parentValues;
            public object root;

            public object LoadDataTemplate() => BuildBasePageTemplate();
        }

        // A section title above its content, underlined by the region line.
        class GroupHeaderTemplateLoader
        {
            public object[] parentValues;
            public object root;

            public object LoadDataTemplate() => new StackLayout
            {
                Children =
                {
                    new ContentPresenter(),
                    new BoxView { Style = (Style)Current.Resources["RegionLine"] }
                }
            };
        }

        // One entry of a list, set off by a separator.
        class CollectionItemTemplateLoader
        {
            public object[] parentValues;
            public object root;

            public object LoadDataTemplate() => new StackLayout
            {
                Children =
                {
                    new ContentPresenter(),
                    new BoxView { HeightRequest = 1, Color = (Color)Current.Resources["SeparatorColor"] }
                }
            };
        }
    }
}
