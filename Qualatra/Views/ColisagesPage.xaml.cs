/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColisagesPage : ContentPage
    {
        public ColisagesPage()
        {
            // Builds the XAML-declared UI; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
