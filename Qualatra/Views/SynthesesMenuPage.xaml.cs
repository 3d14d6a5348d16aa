/*
 * Code-behind of SynthesesMenuPage; the constructor only builds the controls its compiled XAML
 * declares.
 */
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynthesesMenuPage : Xamarin.Forms.ContentPage
    {
        public SynthesesMenuPage()
        {
            InitializeComponent();
        }
    }
}
