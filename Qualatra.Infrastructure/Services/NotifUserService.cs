/*
 * Wraps Acr.UserDialogs behind INotifUserService for confirm and alert dialogs, text prompts,
 * toasts and a loading indicator. The loading indicator can be handled in two ways. DisplayLoading
 * returns a handle that hides it when disposed, which is how LocationService uses it in a using
 * block. ShowLoading and HideLoading switch it on and off explicitly, and DisplayDialogAsync also
 * hides it before showing an alert.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.Services
{
    public class NotifUserService : INotifUserService
    {
        private readonly IUserDialogs _userDialogs;

        public NotifUserService(IUserDialogs dialogService)
        {
            _userDialogs = dialogService;
        }

        public async Task<bool> DisplayConfirmDialogAsync(string title, string message)
        {
            // This overload labels the buttons with Constants.ConfirmYes and Constants.ConfirmNo.
            // The library takes the message before the title, so the arguments are swapped
            // relative to this method's parameters.
            return await _userDialogs.ConfirmAsync(message, title, Constants.ConfirmYes, Constants.ConfirmNo);
        }

        public async Task<bool> DisplayConfirmDialogAsync(string title, string message, string acceptText, string cancelText)
        {
            return await _userDialogs.ConfirmAsync(message, title, acceptText, cancelText);
        }

        public async Task DisplayDialogAsync(string title, string message, CancellationToken? cancellationToken = null)
        {
            // Hides any loading indicator first, so the alert is not left showing under it.
            _userDialogs.HideLoading();
            await _userDialogs.AlertAsync(message, title, Constants.ConfirmOk, cancellationToken);
        }

        public IDisposable DisplayLoading(string message)
        {
            // The message is passed as the indicator's title, with no cancel action or cancel
            // text. The indicator shows at once behind a gradient mask, and disposing the returned
            // handle hides it.
            return _userDialogs.Loading(message, null, null, true, MaskType.Gradient);
        }        

        /// <summary>
        /// NtProblem, Warning and Debug get fixed colours; any other type uses the light-on-dark
        /// default.
        /// </summary>
        public void DisplayToast(string title, string message, Constants.NotifType notifType, Constants.ToastPos pos = Constants.ToastPos.Bottom, long? durationMillis = null)
        {
            var config = new ToastConfig(title)
            {
                Message = message,
                Position = pos == Constants.ToastPos.Top ? ToastPosition.Top : ToastPosition.Bottom
            };

            switch (notifType)
            {
                case Constants.NotifType.NtProblem:
                    {
                        config.MessageTextColor = Color.White;
                        config.BackgroundColor = Color.DarkGreen;
                    }
                    break;
                case Constants.NotifType.Debug:
                    {
                        config.MessageTextColor = Color.White;
                        config.BackgroundColor = Color.Red;
                        // Debug and default toasts last 3 seconds; NtProblem and Warning keep the
                        // library default.
                        config.SetDuration(TimeSpan.FromSeconds(3));
                    }
                    break;
                case Constants.NotifType.Warning:
                    {
                        config.MessageTextColor = Color.Yellow;
                        config.BackgroundColor = Color.DarkSlateGray;
                    }
                    break;
                default:
                    {
                        config.MessageTextColor = Color.FromArgb(0xF7, 0xF7, 0xF7);
                        config.BackgroundColor = Color.FromArgb(0x20, 0x20, 0x20);
                        config.SetDuration(TimeSpan.FromSeconds(3));
                    }
                    break;
            }

            // An explicit duration replaces whatever the switch set: durationMillis 1500 gives a
            // 1.5-second toast, even for Debug, which would otherwise last 3 seconds.
            if (durationMillis != null)
            {
                config.SetDuration((int)durationMillis);
            }

            _userDialogs.Toast(config);
        }

        /// <summary>
        /// The prompt is always cancellable. OnAction passes the result to action as well as to the
        /// returned task, so callers can use either one.
        /// </summary>
        public async Task<PromptResult> PromptText(string title, string message, Action<PromptResult> action, string okText = "OK", string cancelText = "annuler", CancellationToken? cancelToken = null)
        {
            var promptConfig = new PromptConfig
            {
                CancelText = cancelText,
                OkText = okText,
                IsCancellable = true,
                Message = message,
                OnAction = action
            };

            return await _userDialogs.PromptAsync(promptConfig, cancelToken);
        }

        public void HideLoading()
        {
            _userDialogs.HideLoading();
        }

        public void ShowLoading(string text = null)
        {
            // A null text falls back to Constants.Processing, so the indicator always shows some
            // label.
            _userDialogs.ShowLoading(text ?? Constants.Processing);
        }
    }
}
