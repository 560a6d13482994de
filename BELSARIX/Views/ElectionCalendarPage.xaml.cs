/*
 * The constructor only loads the page's XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectionCalendarPage : ContentPage
    {
        public ElectionCalendarPage()
        {
            InitializeComponent();
        }
    }
}
