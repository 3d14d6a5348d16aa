/*
 * Code-behind for a page that, each time it appears, points the SortItem element's command at the
 * bound view model's sort command.
 */
using System.CodeDom.Compiler;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Qualatra.Core.Helpers;
using Qualatra.ViewModels;
using Qualatra.Controls;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceJournalPage : BasePage
    {
        public PieceJournalPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If the binding context is null or another type, SortItem keeps whatever command it
            // already had.
            if (BindingContext is PieceJournalPageViewModel viewModel)
            {
                SortItem.Command = viewModel.ShowSortPageCommand;
            }
        }
    }
}
