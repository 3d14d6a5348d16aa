using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    public partial class AdvPreferencesPage : ContentView
    {
    }
}
