/*
 * Code-behind of TiersMapPage; the constructor only builds the controls its XAML declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiersMapPage : Xamarin.Forms.ContentPage
    {
        public TiersMapPage()
        {
            InitializeComponent();
        }
    }
}
