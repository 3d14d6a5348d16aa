using Qualatra.Models;
using Qualatra.Services.Api;
using Prism.Navigation;
using Plugin.Permissions.Abstractions;
using Qualatra.Controls;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    /// <summary>
    /// Page des produit infos.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProduitInfosPage : PhotoBasePage
    {
    }
}
