/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionShowPage : ContentPage
    {
        public TransactionShowPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
