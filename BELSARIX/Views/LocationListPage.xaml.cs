/*
 * Constructing the page loads its XAML, compiled at build time; no other code runs here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationListPage : ContentPage
    {
        public LocationListPage()
        {
            InitializeComponent();
        }
    }
}
