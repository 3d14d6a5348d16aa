/*
 * Code-behind for a Xamarin.Forms page whose layout is defined and compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Controls;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.UI.Views;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceEditInfosPage : ContentPage
    {
        public PieceEditInfosPage()
        {
            // Builds the XAML-defined content; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
