/*
 * Builds the page from its compiled XAML, then keeps three named elements in fields so code can
 * reach them.
 */
using Qualatra;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using Prism.Services;
using Qualatra.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Qualatra.Views
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	[Xamarin.Forms.Xaml.XamlFilePath("Views\\PieceEditDetailsPage.xaml")]
	public partial class PieceEditDetailsPage : global::Qualatra.Controls.ListingBasePage
	{
		/// <summary>
		/// Set by InitializeComponent from the element named "lbp"; unset before that call.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Qualatra.Controls.ListingBasePage listingBasePage;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.CollectionView collectionView;

		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.CommunityToolkit.UI.Views.Expander expander;

		/// <summary>
		/// LoadFromXaml must run first, because the name lookups can only find elements after the
		/// XAML has been loaded into this page.
		/// </summary>
		private void InitializeComponent()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<PieceEditDetailsPage>(
				(PieceEditDetailsPage)this, typeof(PieceEditDetailsPage));
			{
				listingBasePage = 
				global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Qualatra.Controls.ListingBasePage>((global::Xamarin.Forms.Element)this, "lbp");
				collectionView = 
				global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>((global::Xamarin.Forms.Element)this, "cp");
				expander = 
				global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.CommunityToolkit.UI.Views.Expander>((global::Xamarin.Forms.Element)this, "ct");
			}
		}
	}
}
