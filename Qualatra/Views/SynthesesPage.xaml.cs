/*
 * Xamarin.Forms page whose controls are built from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynthesesPage : ContentPage
    {
        public SynthesesPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
