using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    /// <summary>Read-only view of a sent customer or supplier (ShowPageName of the list).</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiersShowPage : ContentPage
    {
        public TiersShowPage()
        {
            InitializeComponent();
        }
    }
}
