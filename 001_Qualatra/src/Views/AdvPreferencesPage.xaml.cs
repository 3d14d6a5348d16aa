using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvPreferencesPage : ContentView
    {
    }
}
