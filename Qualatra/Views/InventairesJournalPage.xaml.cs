/*
 * Code-behind page that builds its XAML layout and, on each appearance, points the SortItem
 * element's command at the view model's sort-page command.
 */
using Plugin.Messaging;
using Qualatra.Core.Entities;
using Prism.Commands;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.ViewModels;
using Qualatra.Controls;
using Qualatra.Core.Helpers;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventairesJournalPage : BasePage
	{
        public InventairesJournalPage ()
		{
			InitializeComponent ();			
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SortItem is rewired only when the binding context is this view model type; otherwise
            // it keeps its existing command.
            if (this.BindingContext is InventairesJournalPageViewModel viewModel )
            {                
                SortItem.Command = viewModel.ShowSortPageCommand;                
            }
        }
    }
}
