/*
 * Code-behind for a page with compiled XAML; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELSARIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatToBringPage : ContentPage
    {
        public WhatToBringPage()
        {
            InitializeComponent();
        }
    }
}
