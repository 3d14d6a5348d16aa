/*
 * Code-behind for a Xamarin.Forms page; its constructor only loads the XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatistiquesPage : ContentPage
    {
        public StatistiquesPage()
        {
            InitializeComponent();
        }
    }
}
