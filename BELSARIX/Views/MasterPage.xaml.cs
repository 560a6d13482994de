/*
 * Constructing this master-detail page loads its build-time compiled XAML; it adds no other
 * behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage
    {
        public MasterPage()
        {
            InitializeComponent();
        }
    }
}
