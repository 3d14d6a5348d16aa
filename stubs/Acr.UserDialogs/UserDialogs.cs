// Stand-in for Acr.UserDialogs: alerts, confirmations and prompts are shown through the current
// Xamarin.Forms page (DisplayAlert / DisplayPromptAsync); with no page there is nobody to answer, so a
// confirmation is not given and a prompt is cancelled. Toasts and loading indicators are written to the
// console, which the headless host prints.
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Gradient }

    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }

        public string Message { get; set; }
        public ToastPosition? Position { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public TimeSpan Duration { get; set; }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }

        public ToastConfig SetDuration(int millis) => SetDuration(TimeSpan.FromMilliseconds(millis));
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class PromptConfig
    {
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public bool IsCancellable { get; set; }
        public Action<PromptResult> OnAction { get; set; }
    }

    public interface IProgressDialog : IDisposable { }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
                                CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true,
                                MaskType? maskType = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(ToastConfig cfg);
    }

    public class UserDialogs : IUserDialogs
    {
        private static IUserDialogs _instance;

        public static IUserDialogs Instance => _instance ??= new UserDialogs();

        /// <summary>On a phone this binds the dialogs to the activity; here the Forms page is used.</summary>
        public static void Init(object activity) { }

        private sealed class Handle : IProgressDialog
        {
            private readonly Action _onDispose;

            public Handle(Action onDispose) { _onDispose = onDispose; }

            public void Dispose() => _onDispose?.Invoke();
        }

        private static Page MainPage => Application.Current?.MainPage;

        /// <summary>
        /// Here and in ConfirmAsync and PromptAsync the cancelToken is never read, so cancelling
        /// does not dismiss the dialog as it can in Acr.UserDialogs.
        /// </summary>
        public async Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[alert] {title}: {message}");
            var page = MainPage;
            if (page != null) await Device.InvokeOnMainThreadAsync(() => Alert(page, title, message, okText ?? "OK", null));
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
                                             CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[confirm] {title}: {message}");
            var page = MainPage;
            return page != null &&
                   await Device.InvokeOnMainThreadAsync(() => Alert(page, title, message, okText ?? "OK", cancelText ?? "Cancel"));
        }

        // Sent as a page on a device sends it (Page.DisplayAlert holds it back until a platform renders the page).
        private static Task<bool> Alert(Page page, string title, string message, string accept, string cancel)
        {
            var args = new Xamarin.Forms.Internals.AlertArguments(title, message, accept, cancel);
            MessagingCenter.Send(page, "Xamarin.SendAlert", args);
            return args.Result.Task;
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[prompt] {config.Message}");
            var page = MainPage;
            var text = page == null ? null : await Device.InvokeOnMainThreadAsync(() =>
                page.DisplayPromptAsync(null, config.Message, config.OkText ?? "OK", config.IsCancellable ? config.CancelText ?? "Cancel" : null));
            var result = new PromptResult(text != null, text);
            config.OnAction?.Invoke(result);
            return result;
        }

        /// <summary>
        /// onCancel, cancelText and maskType are ignored and no cancel button is shown, so onCancel
        /// is never called; disposing the handle only prints the HideLoading line.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true,
                                       MaskType? maskType = null)
        {
            if (show) Console.WriteLine($"[loading] {title}");
            return new Handle(HideLoading);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Console.WriteLine($"[loading] {title}");

        public void HideLoading() => Console.WriteLine("[loading] done");

        /// <summary>
        /// Position, colours and Duration are ignored, and disposing the returned handle does
        /// nothing, whereas the library's handle dismisses the toast.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            Console.WriteLine($"[toast] {cfg.Message}");
            return new Handle(null);
        }
    }
}
