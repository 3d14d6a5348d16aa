/*
 * Ties the StatistiquesPage content page to its markup file, Views\StatistiquesPage.xaml, which is
 * flagged for compiled XAML.
 */
#pragma warning disable CS0105
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra;
using Qualatra.Views;

#line default
#pragma warning restore CS0105
namespace Qualatra.Views
{
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\StatistiquesPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class StatistiquesPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Loads the markup found for this page type onto this instance, building its content; it
        /// must run before that content is read.
        /// </summary>
        private void InitializeComponent() => global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(StatistiquesPage));
    }
}
