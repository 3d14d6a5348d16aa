/*
 * Code-behind for a XAML content view; its constructor only loads the compiled XAML layout.
 */
using Qualatra.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfosTiersView : ContentView
    {
        public InfosTiersView()
        {
            InitializeComponent();
        }
    }
}
