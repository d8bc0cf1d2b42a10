/*
 * Shows user dialogs through Acr.UserDialogs: an awaited alert, short error and success notices,
 * and a timed loading overlay.
 */
using Acr.UserDialogs;
using FieldServiceMobile.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace FieldServiceMobile.Services
{
    public class DialogService : IDialogService
    {
        public async Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            await UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }
        /// <summary>
        /// Shows the error notice for 2000 ms and returns at once; nothing waits for it to close.
        /// </summary>
        public async Task ShowProgressError(string title)
        {
                    UserDialogs.Instance.ShowError(title, 2000);
        }
        /// <summary>
        /// The overlay stays up for Time seconds (for example, 3 gives 3 s), and disposing the
        /// handle hides it.
        /// </summary>
        public async Task ShowProgressLoading(string Title,int Time)
        {
                using (var loading = UserDialogs.Instance.Loading(Title, null, null, true))
                {
                await Task.Delay(TimeSpan.FromSeconds(Time));
                }
        }
        public async Task ShowSuccessAlert(string title)
        {
            UserDialogs.Instance.ShowSuccess(title, 2000);
        }
    }
}
