/*
 * The constructor loads the page's build-time compiled XAML and does nothing else.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : ContentPage
    {
        public LocationPage()
        {
            InitializeComponent();
        }
    }
}
