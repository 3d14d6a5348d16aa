/*
 * Sets up the quick-add page, a ListingBasePage whose layout is declared in XAML and compiled at
 * build time; the constructor does nothing except load that layout.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System.Runtime.CompilerServices;
using Qualatra.Controls;
using Qualatra.Core.Enums;
using Qualatra.Core.Exceptions;
using Qualatra.Core.Models;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Validator.Models;
using Qualatra.Model.Command;
using Qualatra.Resources.Translations;
using Qualatra.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamEffects;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickAddPage : ListingBasePage
    {
        public QuickAddPage()
        {
            // Builds the XAML-declared controls; until this call, fields bound to named XAML
            // elements stay null.
            InitializeComponent();
        }
    }
}
