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
            // The dialog runs asynchronously on the main thread, so this method returns before the
            // user answers.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await UserDialogs.Instance.ConfirmAsync("هل تريد اغلاق التطبيق "+ Dependency.Get<IAppInfo>().AppName, null, "نعم", "لا").ContinueWith(async (task) =>
                 {
                     // True only when the user picks the affirmative button.
                     if (task.Result)
                     {
                         // With no service, deletion and logging are skipped but the confirmed
                         // path still continues.
                         if (_notifUserService != null)
                        {
                            await _notifUserService.DeleteAllNotif().ContinueWith((deleteTask) =>
                            {
                                if (deleteTask.Result)
                                {
                                    MobileCenterLog.TrackEvent("All offline notif deleted Successful closeApp", _notifUserService);
                                }
                                else
                                {
                                    MobileCenterLog.TrackEvent("All offline notif deleted NotSuccessful closeApp", _notifUserService);
                                }
                            });
                         }

                         // Reached only after the deletion continuation has finished, since it is
                         // awaited.
                         Xamarin.Essentials.AppInfo.ShowSettingsUI();
                     }
                 });
            });

            // Returning true cancels the default back navigation, so the page stays unless the
            // user confirms in the dialog queued above.
            return true;
        }
    }
}
