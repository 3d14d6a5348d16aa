/*
 * Code-behind for a Xamarin.Forms content page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PopScanPage : ContentPage
    {

        public PopScanPage()
        {
            // Builds the XAML-defined controls; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
