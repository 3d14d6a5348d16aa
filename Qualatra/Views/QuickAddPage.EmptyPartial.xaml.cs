using CSharpVitamins;
using Qualatra.Controls;
using Qualatra.Core;
using Qualatra.Core.Services.Locations;
using Qualatra.Core.Services.Messaging;
using Qualatra.Core.UseCases;
using Qualatra.Infrastructure.Services.Accounts;
using Qualatra.Infrastructure.Services.Data;
using Qualatra.Infrastructure.Services.Data.Accounts;
using Qualatra.Infrastructure.Services.Data.Notifications;
using Qualatra.Infrastructure.Services.Locations;
using Qualatra.ViewModels;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : ListingBasePage
    {
    }
}
