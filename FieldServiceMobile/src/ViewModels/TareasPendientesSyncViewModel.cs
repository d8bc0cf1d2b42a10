using FieldServiceMobile.Models;
using FieldServiceMobile.Services.OffLine;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The tickets whose impediment or solution waits for upload. Sending one runs the upload of
    /// its waiting work (Services/OffLine) when there is a connection; the uploads' success
    /// messages, which MainActivity handles, take it off the list.
    /// </summary>
    public class TareasPendientesSyncViewModel : TareaPendienteViewModel
    {
        #region Constructor
        public TareasPendientesSyncViewModel() : base(false)
        {
        }
        #endregion

        #region Command
        public ICommand SendTaskCommand
        {
            get { return new Command<TareaPendiente>(async (tarea) => await SendTask(tarea)); }
        }
        #endregion

        #region Method
        protected override Task LoadTareas()
        {
            Mostrar(new ValidateDataDBViewModel().TareasPorSincronizar());
            return Task.CompletedTask;
        }

        async Task SendTask(TareaPendiente tarea)
        {
            var conexion = await apiService.CheckConnection();
            if (!conexion.IsSuccess)
            {
                await dialogService.ShowAlertAsync(conexion.Message, "Sin conexión", "Ok");
                return;
            }
            IsBusy = true;
            if (tarea.EstadoImpedimento)
            {
                await new TareaPendienteImpedimentoOffLine().ImpedimentoOffLine(CancellationToken.None);
            }
            else
            {
                await new TicketSolutionOffLine().TicketOffLine(CancellationToken.None);
            }
            // Queued after the upload's success message, which takes the sent work off the list.
            Device.BeginInvokeOnMainThread(async () => await LoadTareas());
        }
        #endregion
    }
}
