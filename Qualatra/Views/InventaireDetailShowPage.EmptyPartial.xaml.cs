#region Usings

using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Navigation;
using Qualatra.Controls;
using Qualatra.Core.Models;
using Qualatra.ViewModels.Responsables;
using Xamarin.Forms.Xaml;

#endregion

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailShowPage : ListingBasePage
    {
    }
}
