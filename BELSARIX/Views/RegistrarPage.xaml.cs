/*
 * Constructing the page loads its XAML, compiled at build time; this code adds nothing more.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrarPage : ContentPage
    {
        public RegistrarPage()
        {
            InitializeComponent();
        }
    }
}
