/*
 * Pairs an object array with a QuickAddPage reference in a private nested class, usable only
 * inside the page.
 */
using System.Runtime.CompilerServices;
using Qualatra.Controls;
using Qualatra;
using Qualatra.Controls.Decorator;
using Qualatra.Mvvm;
using Qualatra.Core;
using ImageMarkupLabel;
using Xamarin.Forms;
using Prism.Navigation;
using Xamarin.CommunityToolkit.UI.Views;
using Acr.UserDialogs;
using FFImageLoading;
using Xamarin.Essentials;
using Qualatra.Services;

namespace Qualatra.Views
{
    public partial class QuickAddPage : ListingBasePage
    {
        private sealed partial class CapturedArguments
        {
            /// <summary>
            /// Elements are typed as object, so this class fixes neither their count nor their
            /// types.
            /// </summary>
            internal object[] @arguments;
            internal QuickAddPage @page;
        }
    }
}
