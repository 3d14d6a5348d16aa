/*
 * Loads the page's XAML markup, then fetches two named elements and keeps them in fields.
 */
using Qualatra.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Controls;
using Qualatra.Views.Popups;
using Rg.Plugins.Popup.Services;
using AutoMapper;
using Qualatra.Enums;
using Qualatra.ViewModels;
using Qualatra.Core.Dtos;
using Prism.Events;
using Qualatra.Views.QualatraSelectors;
using Qualatra.Core.Models;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Extensions;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventaireDetailPage : ListingBasePage
    {
        /// <summary>
        /// The lookups must follow LoadFromXaml, because named elements exist only once the markup
        /// is loaded; earlier calls would find nothing.
        /// </summary>
        private new void InitializeComponent()
        {
            this.LoadFromXaml(typeof(InventaireDetailPage));
            co = this.FindByName<ListingBasePage>("this");
            cp = this.FindByName<CollectionView>("listingItems");
        }
    }
}
