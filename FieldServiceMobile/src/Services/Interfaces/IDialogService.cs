/*
 * Dialog contract: a plain alert with a custom button, a timed progress indicator, and error and
 * success notices.
 */
using System.Threading.Tasks;

namespace FieldServiceMobile.Services.Interfaces
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);

        Task ShowProgressLoading(string Title,int Time);

        Task ShowProgressError(string title);

        Task ShowSuccessAlert(string title);
    }
}
