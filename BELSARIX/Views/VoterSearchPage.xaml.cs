/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoterSearchPage : ContentPage
    {
        public VoterSearchPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
