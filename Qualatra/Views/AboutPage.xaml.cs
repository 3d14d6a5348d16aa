/*
 * Code-behind of AboutPage; the constructor only builds the controls its XAML declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : Xamarin.Forms.ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
