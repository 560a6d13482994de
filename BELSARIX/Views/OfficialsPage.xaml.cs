/*
 * Constructing the page loads its build-time compiled XAML; no other code runs here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfficialsPage : ContentPage
    {
        public OfficialsPage()
        {
            InitializeComponent();
        }
    }
}
