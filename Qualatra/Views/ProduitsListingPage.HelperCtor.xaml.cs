/*
 * Gives the partial listing page a parameterless constructor whose only step is calling
 * InitializeComponentHelper.
 */
using Qualatra.Controls;
using Qualatra.Extensions;
using Qualatra.Helpers.Utils;
using Qualatra.ViewModels;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProduitsListingPage : ListingBasePage
	{
		public ProduitsListingPage()
		{
			InitializeComponentHelper();
		}
	}
}
