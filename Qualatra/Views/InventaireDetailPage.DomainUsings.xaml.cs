using Acr.UserDialogs;
using FFImageLoading.Forms;
using FluentValidation.Results;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Qualatra.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.ObjectModel;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Qualatra.Core.DataAccess;
using Qualatra.Core.DataAccess.Contracts;
using Qualatra.Core.DataTransferObject;
using Qualatra.Core.DataTransferObject.Listing;
using Qualatra.Core.Domain;
using Qualatra.Core.Domain.Enums;
using Qualatra.Core.Domain.Specifications;
using Qualatra.Core.Framework;
using Qualatra.Core.Framework.Logger;
using Qualatra.Core.Services;
using Qualatra.Core.Shared;
using System.Linq.Expressions;
using Qualatra.Controls;
using Qualatra.Extensions;
using Qualatra.Validation;
using Qualatra.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventaireDetailPage : ListingBasePage {
	}
}
