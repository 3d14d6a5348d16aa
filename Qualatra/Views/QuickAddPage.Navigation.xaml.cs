/*
 * Ties the quick-add page's category list to its navigation life cycle. Arriving at the page
 * attaches property-change handlers to the list and leaving detaches them, so handlers are only
 * wired while the page is the navigation target. Both steps are skipped when the list is not a
 * CollectionView.
 */
namespace Qualatra.Views
{
    using Prism.Navigation;

    using Qualatra.ViewModels;

    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : Controls.ListingBasePage
    {
        public QuickAddPage()
        {
            this.InitializeComponent();
        }


        bool isAppearing = false;
        public bool IsAppearing { get => isAppearing; private set => ToggleProperty(ref isAppearing, value); }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The "as" cast yields null for any other control type, and the null check then leaves
            // the list unwatched.
            var list = this.CategoryListing as CollectionView;

            if (list != null)
            {
                list.PropertyChanging += List_PropertyChanging;
                list.PropertyChanged += List_PropertyChanged;
            }

            base.OnNavigatedTo(parameters);
        }

        protected override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Removing a handler that was never added does nothing, so this is harmless even when
            // OnNavigatedTo skipped subscribing.
            var list = this.CategoryListing as CollectionView;

            if (list != null)
            {
                list.PropertyChanging -= List_PropertyChanging;
                list.PropertyChanged -= List_PropertyChanged;
            }

            base.OnNavigatedFrom(parameters);
        }

        void List_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            
        }

        void List_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches on the changed property's name; only ItemsLayout is singled out.
            switch (e.PropertyName)
            {
                case "ItemsLayout":
                    break;
            }
        }
    }
}
