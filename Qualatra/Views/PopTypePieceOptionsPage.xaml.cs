/*
 * Xamarin.Forms page whose entire layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopTypePieceOptionsPage : ContentPage
    {
        public PopTypePieceOptionsPage()
        {
            // Builds the controls declared in the page's XAML; nothing else happens here.
            InitializeComponent();
        }
    }
}
