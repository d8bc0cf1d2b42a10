using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.Services.OffLine;
using System.Collections.ObjectModel;
using System.ComponentModel;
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
    public class TareasPendientesSyncViemModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Services
        ApiService apiService = new ApiService();
        DialogService dialogService = new DialogService();
        #endregion

        #region Attributes
        ObservableCollection<TareaPendiente> _items;
        bool _isBusy;
        bool _IsVisibleNotTask;
        bool _isVisibleList;
        #endregion

        #region Constructor
        public TareasPendientesSyncViemModel()
        {
            LoadTareas();
        }
        #endregion

        #region Property
        public ObservableCollection<TareaPendiente> Items
        {
            get { return _items; }
            set { _items = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items))); }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy))); }
        }
        public bool IsVisibleNotTask
        {
            get { return _IsVisibleNotTask; }
            set { _IsVisibleNotTask = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleNotTask))); }
        }
        public bool isVisibleList
        {
            get { return _isVisibleList; }
            set { _isVisibleList = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(isVisibleList))); }
        }
        #endregion

        #region Command
        public ICommand RefreshListCommand
        {
            get { return new Command(LoadTareas); }
        }
        public ICommand SendTaskCommand
        {
            get { return new Command<TareaPendiente>(async (tarea) => await SendTask(tarea)); }
        }
        #endregion

        #region Method
        void LoadTareas()
        {
            var tareas = new ValidateDataDBViewModel().TareasPorSincronizar();
            Items = new ObservableCollection<TareaPendiente>(tareas);
            isVisibleList = tareas.Count > 0;
            IsVisibleNotTask = tareas.Count == 0;
            IsBusy = false;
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
            Device.BeginInvokeOnMainThread(LoadTareas);
        }
        #endregion
    }
}
