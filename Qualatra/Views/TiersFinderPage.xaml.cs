/*
 * Code-behind for a page that passes a tapped list item to the bound finder view model's select
 * command, and only when both the item and the view model have the expected types.
 */
using Qualatra.Core.Entities;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiersFinderPage : ContentPage
    {
        public TiersFinderPage()
        {
            InitializeComponent();
        }

        private void listBox_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is Tiers tiers))
                return;

            // Taps are ignored while the page is bound to any other view model, or before a
            // binding context is set.
            if (!(BindingContext is EntityFinderBase<Tiers> viewModel))
                return;

            // CanExecute is checked first, so the tap does nothing when the command refuses it.
            if (viewModel.SelectEntityCommand.CanExecute(tiers))
                viewModel.SelectEntityCommand.Execute(tiers);
        }
    }
}
