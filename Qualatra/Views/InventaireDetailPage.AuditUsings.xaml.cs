using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Avails;
using Qualatra.Controls;
using Qualatra.Core.Audits;
using Qualatra.Core.Inventaire;
using Qualatra.Core.Shared;
using Qualatra.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailPage : ListingBasePage
    {
    }
}
