using Qualatra.Controls;
using Qualatra.Data;
using Qualatra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiersListingPage : BasePage
    {
    }
}
