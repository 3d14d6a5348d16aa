using Qualatra.Controls;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InventaireDetailPage : ListingBasePage
{
}
