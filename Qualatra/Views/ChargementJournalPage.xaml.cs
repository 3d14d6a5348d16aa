/*
 * Each time the page appears, its SortItem is pointed at the view model's sort command.
 */
namespace Qualatra.Views
{
    using Qualatra.Controls;
    using Qualatra.Core.Helpers;
    using Qualatra.Helpers;
    using Qualatra.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ChargementJournalPage : BasePage
	{
		public ChargementJournalPage ()
		{
			InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any other binding context, or none, leaves SortItem's current command unchanged.
            if (this.BindingContext is ChargementJournalPageViewModel vm)
            {
                this.SortItem.Command = vm.ShowSortPageCommand;
            }
        }
    }
}
