/*
 * Each time the page appears, it points SortItem's command at the view model's
 * ShowSortPageCommand.
 */
namespace Qualatra.Views
{
    using Qualatra.Controls;
    using Qualatra.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitesJournalPage : BasePage
    {
        public VisitesJournalPage()
        {
            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If BindingContext is null or some other type, nothing is assigned and SortItem keeps
            // whatever command it already had.
            if (BindingContext is VisitesJournalPageViewModel vm)
            {
                SortItem.Command = vm.ShowSortPageCommand;
            }
        }
    }
}
