/*
 * Code-behind for a XAML page: each time the page appears, it gives the SortItem element the sort
 * command from its CommandsJournalPageViewModel.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Prism.Mvvm;
using FFImageLoading;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Qualatra.Core.Converters;
using Qualatra.Controls;
using Qualatra.ViewModels;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommandsJournalPage : BasePage
    {
        public CommandsJournalPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With any other or no binding context, SortItem keeps whatever command it already
            // had.
            if (!(BindingContext is CommandsJournalPageViewModel viewModel))
                return;

            SortItem.Command = viewModel.ShowSortPageCommand;
        }
    }
}
