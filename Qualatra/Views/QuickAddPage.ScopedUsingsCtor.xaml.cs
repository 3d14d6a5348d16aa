/*
 * Code-behind for a XAML page derived from ListingBasePage; this part of the class only builds the
 * page from its compiled markup when constructed.
 */
namespace Qualatra.Views
{
    using Acr.UserDialogs;
    using FFImageLoading.Forms;
    using FluentValidation.Results;
    using Prism.Common;
    using Prism.Navigation.Xaml;
    using System.IO.Compression;
    using Qualatra.Configuration;
    using Qualatra.Controls;
    using Qualatra.CustomDialogs;
    using Qualatra.Extensions;
    using Qualatra.Infrastructure;
    using Qualatra.Interfaces;
    using Qualatra.Models;
    using Qualatra.Resources;
    using Qualatra.Services;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ZXing.Net.Mobile.Forms;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : ListingBasePage
    {
        public QuickAddPage()
        {
            // InitializeComponent comes from the page's XAML and creates its elements, so it must
            // run before any code uses named elements, which stay null until then.
            InitializeComponent();
        }
    }
}
