/*
 * The constructor loads the page's XAML, compiled at build time, and does nothing else.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugPage : ContentPage
    {
        public DebugPage()
        {
            InitializeComponent();
        }
    }
}
