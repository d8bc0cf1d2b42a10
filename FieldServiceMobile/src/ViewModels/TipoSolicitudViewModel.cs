/*
 * Turns a ticket-type choice from the view into a timed progress dialog, navigation to the
 * request-creation page, and a MessagingCenter message carrying the chosen type. The command
 * forwards its string parameter to TipoTicket, which sends the message only after navigation has
 * finished.
 */
using FieldServiceMobile.Services;
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
namespace FieldServiceMobile.ViewModels
{
    public class TipoSolicitudViewModel
    {
        NavigationService navigationService;




        public ICommand TipoTicketCommand
        {
            get
            {
                // Each read of the property builds a new Command.
                return new Command<string>(async (model) =>
                {
                    await TipoTicket(model);
                });
            }
        }


        public TipoSolicitudViewModel()
        {
            navigationService = new NavigationService();
        }


        async Task TipoTicket(string tipoTicket)
        {
            try
            {                
                using (var dlg = UserDialogs.Instance.Progress("Cargando Información"))
                {
                    // Progress rises by 30 each second, so starting from zero it steps 30, 60, 90,
                    // 120, about four seconds before navigating.
                    while (dlg.PercentComplete < 100)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        dlg.PercentComplete += 30;
                    }

                    await this.navigationService.NavigateOnPage("CrearSolicitud");
                }

                // Runs only after navigation and after the dialog is disposed. Cancellation is
                // swallowed silently, and any other exception shows an alert.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(tipoTicket, "TipoSolicitudTicket");
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                await new DialogService().ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
    }
}
