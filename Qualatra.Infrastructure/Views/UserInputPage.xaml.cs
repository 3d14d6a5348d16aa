/*
 * Popup page built from compiled XAML that puts keyboard focus on its entry field each time it
 * appears.
 */
namespace Qualatra.Infrastructure.Views {
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class UserInputPage : Rg.Plugins.Popup.Pages.PopupPage {
        
        public UserInputPage() {
            // Loads the XAML and sets the _anEntry field, which OnAppearing later uses.
            this.InitializeComponent();
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            this._anEntry.Focus();
        }
    }
}
