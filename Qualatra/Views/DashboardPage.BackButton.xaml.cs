using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Qualatra.Core.Helpers;
using Xamarin.Essentials;

namespace Qualatra.Views
{
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Runs when the back button is tapped; as an async void event handler, it returns to the
        /// caller while the dialog is still pending.
        /// </summary>
        async void backButton_Tapped(object sender, EventArgs e)
        {
            // The app stays open unless the awaited dialog returns true.
            if (await _notifUserService.DisplayConfirmDialogAsync(Constants.Exit, Constants.QuitQualatra))
            {
                // Kills the current process at once.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }
    }
}
