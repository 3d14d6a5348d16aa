/*
 * Code-behind of InventaireEditPage; the constructor only builds the controls its compiled XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireEditPage : Xamarin.Forms.ContentPage
    {
        public InventaireEditPage()
        {
            InitializeComponent();
        }
    }
}
