/*
 * A popup page that flips the view model's start-date or end-date usage flag when one of two named
 * image buttons is tapped.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopFiltersPage : PopupPage
    {
        public PopFiltersPage()
        {
            // Loads the XAML and assigns clsdt and cledt, which the click handler compares
            // against.
            this.InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            if (!(sender is ImageButton imageButton))
                return;

            // Clicks before a PopFiltersPageViewModel is bound change nothing.
            if (!(BindingContext is PopFiltersPageViewModel vm))
                return;

            // Element Ids identify the tapped button; an unmatched button does nothing.
            if (this.clsdt.Id == imageButton.Id)
            {
                vm.IsStartDateUsed = !vm.IsStartDateUsed;
                return;
            }

            if (this.cledt.Id == imageButton.Id)
            {
                vm.IsEndDateUsed = !vm.IsEndDateUsed;
                return;
            }
        }
    }
}
