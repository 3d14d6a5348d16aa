/*
 * Popup page that loads its XAML and keeps its binding context as the filters view model, leaving
 * back-button handling to the popup base class.
 */
using Qualatra.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Qualatra.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Services;
using Rg.Plugins.Popup.Pages;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopFiltersPage : PopupPage
    {
        PopFiltersPageViewModel _model;

        public PopFiltersPage()
        {
            InitializeComponent();
            // Read after InitializeComponent so any XAML-set context exists; `as` leaves _model
            // null otherwise.
            _model = BindingContext as PopFiltersPageViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

    }
}
