/*
 * Intercepts the back button on this page, asks through the injected notification service whether
 * to close the app, and kills the current process if the user confirms.
 */
using Acr.UserDialogs;
using System;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        private readonly INotifUserService _notifUserService;
        public DashboardPage(INotifUserService notifUserService)
        {
            _notifUserService = notifUserService;
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // The dialog is queued on the main thread without waiting, so this override returns
            // before the user answers.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _notifUserService.DisplayConfirmDialogAsync(null, "هل تريد اغلاق التطبيق "+ Xamarin.Essentials.AppInfo.Name, "نعم", "لا").ContinueWith(async (task) =>
                 {
                     // The result is true only when the user picked the first (affirmative)
                     // button.
                     if (task.Result)
                     {
                         System.Diagnostics.Process.GetCurrentProcess().Kill();
                     }
                 });
            });

            // Returning true marks the press as handled, so Xamarin.Forms skips its default back
            // behaviour whatever the user answers.
            return true;
        }
    }
}
