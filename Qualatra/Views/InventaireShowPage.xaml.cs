/*
 * Xamarin.Forms page code-behind whose constructor only loads its compiled XAML layout.
 */
using Qualatra.Infrastructure;
using Qualatra.Infrastructure.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class InventaireShowPage : ContentPage {
        public InventaireShowPage () {
            // Builds the controls declared in XAML; without it the page stays empty.
            InitializeComponent ();
        }
    }
}
