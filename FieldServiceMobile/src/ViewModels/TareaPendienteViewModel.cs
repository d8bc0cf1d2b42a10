/*
 * Builds the technician's open-ticket list from the local database, first refreshing that database
 * from the API when CheckConnection succeeds, and styles each ticket's card and actions by its
 * state through Estado. The registering constructor keeps the view model in a static field that
 * GetInstance returns, so other screens can reach the live list, for example through
 * RefreshItemsImpediment. Starting a ticket updates the server when online, then always saves the
 * ticket and replaces its card. Resolving fetches the ticket's lists before pushing the resolve
 * page. Subclasses override LoadTareas and reuse Mostrar, Estado and the commands.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The signed-in technician's open tickets: read from the API when there is a connection and
    /// kept in the local database with their Sede and ActivoLicencia, so the same list shows
    /// offline. Starting a ticket offline keeps it En Proceso with EstadoIniciar for
    /// TareaPendienteIniciarOffLine to upload.
    /// </summary>
    public class TareaPendienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Services
        /// <summary>
        /// These are protected so that subclasses can call the same services in their own
        /// LoadTareas.
        /// </summary>
        protected ApiService apiService = new ApiService();
        protected DataService dataService = new DataService();
        protected DialogService dialogService = new DialogService();
        #endregion

        #region Attributes
        ObservableCollection<TareaPendiente> _items;
        bool _isBusy;
        bool _IsVisibleNotTask;
        bool _isVisibleList;
        #endregion

        #region Constructor
        public TareaPendienteViewModel() : this(true)
        {
        }

        /// <summary>Only the open tickets' list answers GetInstance().</summary>
        protected TareaPendienteViewModel(bool registrar)
        {
            if (registrar)
            {
                // A later registering instance replaces an earlier one, while subclasses pass
                // false and never replace it.
                instance = this;
            }
            // The base constructor queues the virtual LoadTareas and does not wait for it, so a
            // subclass's override is the one that runs.
            Device.BeginInvokeOnMainThread(async () => await LoadTareas());
        }
        #endregion

        #region Property
        public ObservableCollection<TareaPendiente> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged(nameof(Items)); }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }
        public bool IsVisibleNotTask
        {
            get { return _IsVisibleNotTask; }
            set { _IsVisibleNotTask = value; OnPropertyChanged(nameof(IsVisibleNotTask)); }
        }
        public bool isVisibleList
        {
            get { return _isVisibleList; }
            set { _isVisibleList = value; OnPropertyChanged(nameof(isVisibleList)); }
        }
        #endregion

        #region Command
        public ICommand RefreshListCommand
        {
            get { return new Command(async () => await LoadTareas()); }
        }
        public ICommand ViewTaskCommand
        {
            // The command parameter is the tapped ticket, and its description is shown in an
            // alert.
            get { return new Command<TareaPendiente>(async (tarea) => await dialogService.ShowAlertAsync(tarea.TicketDescripcion, "Descripción", "Ok")); }
        }
        public ICommand ViewDetailsTicketCommand
        {
            get
            {
                // A missing Sede or ActivoLicencia becomes null through ?., which string
                // concatenation writes as nothing, so that line reads just "Estación: " or
                // "Activo: ".
                return new Command<TareaPendiente>(async (tarea) => await dialogService.ShowAlertAsync(
                    "Código: " + tarea.CodigoTicket + "\nSolicitante: " + tarea.TicketUsuarioCreador + " (" + tarea.TicketCorreoUsuarioCreador + ")"
                    + "\nEstación: " + tarea.Sede?.NombreSede + "\nActivo: " + tarea.ActivoLicencia?.NombreActivoLicencia
                    + "\nFecha Inicio: " + tarea.startConvert + "\nFecha Fin: " + tarea.endConvert, "Detalles", "Ok"));
            }
        }
        public ICommand StartTaskCommand
        {
            get { return new Command<TareaPendiente>(async (tarea) => await StartTask(tarea)); }
        }
        public ICommand CreateImpedimentCommand
        {
            get { return new Command<TareaPendiente>(async (tarea) => await Application.Current.MainPage.Navigation.PushAsync(new CrearImpedimentoPage(tarea))); }
        }
        public ICommand SolveTaskCommand
        {
            get { return new Command<TareaPendiente>(async (tarea) => await SolveTask(tarea)); }
        }
        #endregion

        #region Method
        static TareaPendienteViewModel instance;
        public static TareaPendienteViewModel GetInstance()
        {
            // Without a registered instance, a new list is built whose constructor registers it
            // and queues a load, so the caller gets a list whose Items fill in later.
            if (instance == null)
            {
                return new TareaPendienteViewModel();
            }
            return instance;
        }

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>The card follows the ticket's new state (an impediment makes it Pendiente).</summary>
        public void RefreshItemsImpediment(TareaPendiente tareaPendiente)
        {
            // Items is replaced on the main thread, where the bound list is updated, and this
            // method returns before the card changes.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Matching is by Id rather than by reference, because the passed ticket can be a
                // different object from the card's. With no list or no match, index is -1 and
                // nothing changes.
                var index = Items?.IndexOf(Items.FirstOrDefault(t => t.Id == tareaPendiente.Id)) ?? -1;
                if (index >= 0)
                {
                    // Replacing the slot, rather than editing the card, raises a collection
                    // Replace change, so the bound list redraws that card with its new flags.
                    Items[index] = Estado(tareaPendiente);
                }
            });
        }

        /// <summary>Fills the list, or shows the empty panel when there are none.</summary>
        protected void Mostrar(List<TareaPendiente> tareas)
        {
            // Estado sets each ticket's flags, image and colour before the ticket is added.
            Items = new ObservableCollection<TareaPendiente>(tareas.Select(Estado));
            isVisibleList = tareas.Count > 0;
            IsVisibleNotTask = tareas.Count == 0;
            // This ends the busy state that LoadTareas, or a subclass's override, set.
            IsBusy = false;
        }

        /// <summary>Image, colour and the actions a ticket offers follow its state.</summary>
        public static TareaPendiente Estado(TareaPendiente tarea)
        {
            // There are four outcomes. En Proceso shows Impediment and Solve, with proceso.png and
            // #27AE60. Retrasado shows Start, with retrasado.png and #E74C3C. Programado shows
            // Start, with programado.png and #3498DB. Any other state, Pendiente among them, shows
            // no action, with pendiente.png and #F39C12.
            bool enProceso = tarea.Estado == Constants.EnProceso;
            bool abierta = enProceso || tarea.Estado == Constants.Programado || tarea.Estado == Constants.Retrasado;
            tarea.IsVisibleStarTask = abierta && !enProceso;
            tarea.IsVisibleImpedimentTask = enProceso;
            tarea.IsVisibleSolveTask = enProceso;
            tarea.EstadoImagen = (FileImageSource)ImageSource.FromFile(enProceso ? "proceso.png" : tarea.Estado == Constants.Retrasado ? "retrasado.png" : abierta ? "programado.png" : "pendiente.png");
            tarea.ColorEstado = enProceso ? "#27AE60" : tarea.Estado == Constants.Retrasado ? "#E74C3C" : abierta ? "#3498DB" : "#F39C12";
            // The ticket is changed in place and returned, which lets Estado serve both in Select
            // and in RefreshItemsImpediment.
            return tarea;
        }

        protected virtual async Task LoadTareas()
        {
            IsBusy = true;
            // Only a successful connection check lets the API refresh the database. When offline,
            // or when the request fails, the list below comes from what was stored before.
            var conexion = await apiService.CheckConnection();
            if (conexion.IsSuccess)
            {
                var response = await apiService.GetList<TareaPendiente>(Constants.UrlFieldService, "/api/v1/Ticket/GetByTecnico/" + App.UserIdSSO, "Bearer", App.Token);
                if (response.IsSuccess)
                {
                    GuardarTareasDB((List<TareaPendiente>)response.Result);
                }
            }
            // Keeps only the signed-in user's tickets in Programado, En Proceso or Retrasado. The
            // same list is stored on App.CantidadRegistrosPendientes and is the one Mostrar shows.
            App.CantidadRegistrosPendientes = dataService.Get<TareaPendiente>(true).Where(a => a.UsuarioCierreId == App.UserIdSSO &&
                (a.Estado == Constants.Programado || a.Estado == Constants.EnProceso || a.Estado == Constants.Retrasado)).ToList();
            Mostrar(App.CantidadRegistrosPendientes);
        }

        /// <summary>
        /// New tickets are stored with their Sede and ActivoLicencia; a stored one takes the
        /// server's state unless it holds work that waits for upload.
        /// </summary>
        void GuardarTareasDB(List<TareaPendiente> tareas)
        {
            foreach (var tarea in tareas)
            {
                // Looks up the stored copy by Id, and that copy's pending-work flags decide
                // whether the server's version may overwrite it.
                var local = dataService.FindWithChildren<TareaPendiente>(tarea.Id, false);
                if (local == null)
                {
                    dataService.Insert(tarea);
                    // The child rows get IdTarea set to the ticket's Id before they are inserted,
                    // so they carry the ticket they belong to.
                    if (tarea.Sede != null) { tarea.Sede.IdTarea = tarea.Id; dataService.Insert(tarea.Sede); }
                    if (tarea.ActivoLicencia != null) { tarea.ActivoLicencia.IdTarea = tarea.Id; dataService.Insert(tarea.ActivoLicencia); }
                }
                else if (!local.EstadoIniciar && !local.EstadoImpedimento && !local.EstadoResolver)
                {
                    dataService.Update(tarea);
                }
            }
        }

        async Task StartTask(TareaPendiente tarea)
        {
            var conexion = await apiService.CheckConnection();
            // The state and start time are set on the shown object first, in both the online and
            // the offline path.
            tarea.Estado = Constants.EnProceso;
            tarea.FechaInicio = DateTime.Now;
            if (conexion.IsSuccess)
            {
                // The body carries only the new Estado, and the ticket id goes in the path.
                var response = await apiService.Put(Constants.UrlFieldService, "/api/v1/Ticket/Iniciar/" + tarea.Id, "Bearer", App.Token,
                    new TareaPendiente { Estado = Constants.EnProceso });
                // Success needs both a successful request and a Result that converts to true. A
                // failed request shows its own Message, while a refused start shows a fixed text.
                if (!response.IsSuccess || !Convert.ToBoolean(response.Result))
                {
                    await dialogService.ShowAlertAsync(response.IsSuccess ? "La solicitud no fue iniciada" : response.Message, "Error", "Ok");
                    // The in-memory ticket was already changed but not saved. Reloading rebuilds
                    // Items from the database, so the card shows the stored state again.
                    await LoadTareas();
                    return;
                }
            }
            else
            {
                // Uploaded later by TareaPendienteIniciarOffLine.
                tarea.EstadoIniciar = true;
            }
            // Both paths reach here: the ticket is saved, with EstadoIniciar set only when
            // offline, and its card is replaced so it shows Impediment and Solve.
            dataService.Update(tarea);
            RefreshItemsImpediment(tarea);
            await dialogService.ShowSuccessAlert("Solicitud Iniciada");
        }

        /// <summary>Opens the resolve page with the ticket's symptoms, hoses and spare parts.</summary>
        async Task SolveTask(TareaPendiente tarea)
        {
            // Each list starts empty and stays empty when offline, so the resolve page still opens
            // without a connection.
            var sintomas = new List<CatalogoDeFalla>();
            var mangueras = new List<MangueraViewModel>();
            var repuestos = new List<RepuestoTransaccionViewModel>();
            var conexion = await apiService.CheckConnection();
            if (conexion.IsSuccess)
            {
                // The three requests run one after another, and each falls back to its own empty
                // list when it fails, regardless of the others.
                sintomas = await GetList(sintomas, "/api/v1/Ticket/GetSintomas/" + tarea.Id);
                mangueras = await GetList(mangueras, "/api/v1/Ticket/GetMangueras/" + tarea.Id);
                repuestos = await GetList(repuestos, "/api/v1/Ticket/GetRepuestos/" + tarea.Id);
            }
            await Application.Current.MainPage.Navigation.PushAsync(new ResolverTareaPage(tarea, sintomas, mangueras, repuestos));
        }

        /// <summary>
        /// A failed request returns the empty list passed in, and that argument also lets the
        /// compiler infer T.
        /// </summary>
        async Task<List<T>> GetList<T>(List<T> vacia, string controller)
        {
            var response = await apiService.GetList<T>(Constants.UrlFieldService, controller, "Bearer", App.Token);
            return response.IsSuccess ? (List<T>)response.Result : vacia;
        }
        #endregion
    }
}
