/*
 * Code-behind for a compiled XAML page that, each time it appears, points the SortItem element's
 * command at the bound view model's sort-page command.
 */
using Prism.Mvvm;
using Qualatra.Core.Helpers;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionsJournalPage
    {
        public TransactionsJournalPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A missing or differently typed binding context yields null here and leaves the
            // command untouched; reading it on every appearance picks up a replaced view model.
            var viewModel = BindingContext as TransactionsJournalPageViewModel;
            if (viewModel != null)
                SortItem.Command = viewModel.ShowSortPageCommand;
        }
    }
}
