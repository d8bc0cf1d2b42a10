// Stand-in for Acr.UserDialogs: each dialog is written to standard output and returns at once.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null);
        void ShowError(string message, int timeoutMillis = 2000);
        void ShowSuccess(string message, int timeoutMillis = 2000);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; } = new ConsoleDialogs();

        /// <summary>
        /// The activity is ignored here, whereas the library needs it on Android to show dialogs.
        /// </summary>
        public static void Init(Android.App.Activity activity) => Instance = new ConsoleDialogs();

        sealed class ConsoleDialogs : IUserDialogs
        {
            static void Write(string kind, string text) => Console.WriteLine("[" + kind + "] " + text);

            public Task AlertAsync(string message, string title = null, string okText = null)
            {
                Write("alert", title + ": " + message);
                return Task.CompletedTask;
            }

            public void ShowError(string message, int timeoutMillis = 2000) => Write("error", message);
            public void ShowSuccess(string message, int timeoutMillis = 2000) => Write("success", message);

            public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            {
                if (show) Write("loading", title);
                return new ProgressDialog();
            }

            public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            {
                if (show) Write("progress", title);
                return new ProgressDialog();
            }

            /// <summary>
            /// This is empty here, whereas the library closes its loading dialog.
            /// </summary>
            public void HideLoading() { }
        }

        sealed class ProgressDialog : IProgressDialog
        {
            public int PercentComplete { get; set; }
            /// <summary>
            /// This is empty here, whereas disposing the library's dialog closes it.
            /// </summary>
            public void Dispose() { }
        }
    }
}
