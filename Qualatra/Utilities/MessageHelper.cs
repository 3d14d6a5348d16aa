/*
 * Shows a failed navigation to the user: on every call the notification service is resolved from
 * the running Prism application's container, and the error text is shown as a problem toast, with
 * a null message when the result holds no exception.
 */
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace Qualatra.Utilities
{
    public static class MessageHelper
    {
        /// <summary>
        /// Shows a failed navigation's error as a toast.
        /// </summary>
        public static void ToastResult(INavigationResult result)
        {
            var notif = ((PrismApplicationBase)Application.Current).Container.Resolve<INotifUserService>();
            notif.DisplayToast(Constants.AppNameTitle, result.Exception?.Message, Constants.NotifType.NtProblem);
        }
    }
}
