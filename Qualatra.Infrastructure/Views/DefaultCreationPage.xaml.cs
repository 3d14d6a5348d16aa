using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Qualatra.Infrastructure.Views
{
    /// <summary>
    /// This PopupPage will be used solely to present a choice of specific element those could be produced by the app.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultCreationPage : PopupPage
    {
        /// <summary>
        /// Takes no view model; Prism's ViewModelLocator autowiring in the XAML sets the
        /// BindingContext supplying Creations and CreationSelectedOutput.
        /// </summary>
        public DefaultCreationPage()
        {
            InitializeComponent();
        }
    }
}
