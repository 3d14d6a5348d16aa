using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Navigation;
using Qualatra.Controls;
using Qualatra.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailShowPage : ListingBasePage
    {
    }
}
