/*
 * Contract for informing the user: confirmation and message dialogs, a loading indicator that can
 * be shown and hidden, toasts with a type, position and duration, and a text prompt built on
 * Acr.UserDialogs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Interfaces
{
    public interface INotifUserService
    {
        Task<bool> DisplayConfirmDialogAsync(string title, string message);
        /// <summary>
        /// Same as the overload above, but with custom texts for the accept and cancel buttons.
        /// </summary>
        Task<bool> DisplayConfirmDialogAsync(string title, string message, string acceptText, string cancelText);
        Task DisplayDialogAsync(string title, string message, CancellationToken? cancellationToken = null);
        IDisposable DisplayLoading(string message);
        /// <summary>
        /// By default a toast is a normal notification shown at the bottom of the screen, with no
        /// explicit duration.
        /// </summary>
        void DisplayToast(string title, string message, Constants.NotifType notifType = Constants.NotifType.NtNormal, Constants.ToastPos pos = Constants.ToastPos.Bottom, long? durationMillis = null);
        /// <summary>
        /// The button texts default to OK and annuler, and the cancellation token is optional.
        /// </summary>
        Task<PromptResult> PromptText(string title, string message, Action<PromptResult> action, string okText = "OK", string cancelText = "annuler", CancellationToken? cancelToken = null);
        void HideLoading();
        void ShowLoading(string text = null);
    }
}
