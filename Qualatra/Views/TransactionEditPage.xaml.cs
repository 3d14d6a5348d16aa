/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from its paired XAML markup.
 */
using Prism.Mvvm;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionEditPage : ContentPage
    {
        public TransactionEditPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
