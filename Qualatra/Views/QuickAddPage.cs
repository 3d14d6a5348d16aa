/*
 * Declares a page that derives from ListingBasePage and takes its layout from the XAML markup tied
 * to its type, with no logic of its own in code.
 */
using Newtonsoft.Json;
using Prism;
using Prism.Plugin.Popups;
using Prism.Ioc;
using Prism.Logging;
using Qualatra.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Behaviors.Internals;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : Qualatra.Controls.ListingBasePage
    {
        
/// <summary>
/// The constructor builds this instance's content by loading the XAML that belongs to the
/// QuickAddPage type onto it.
/// </summary>
public QuickAddPage () => Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Qualatra.Views.QuickAddPage));
    }
}
