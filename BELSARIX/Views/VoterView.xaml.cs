using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    /// <summary>
    /// The voter's details, shared by VoterLandingPage and VoterDetailPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoterView : ContentView
    {
        public VoterView()
        {
            InitializeComponent();
        }
    }
}
