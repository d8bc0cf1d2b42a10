/*
 * Loads the survey for a closed ticket from the field service API and lets the user either go on
 * to the survey questions or send a "not satisfied" answer with an observation. The constructor
 * sets the visibility flags and starts LoadEncuestaAPI without awaiting it. That load fills
 * ModelEncuesta and the detail strings, which EnviarEncuestaNO later reads to build the PUT body
 * and the ticket state change. IsToggled drives the visibility of the observation and "no" panels.
 * A static field keeps the last constructed view model, and GetInstance returns it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// View model for the survey of a closed ticket. With a ticket it starts loading that ticket's
    /// survey; without one it shows only the "no task" panel.
    /// </summary>
    public class DetalleEncuestaViewModel : INotifyPropertyChanged
    {
        #region Atributos

        ApiService apiService;
        NavigationService navigationService;
        DialogService dialogService;
        bool _isToggled;
        bool _isVisibleObs;
        bool _isVisibleRespNo;
        bool _isVisibleRespSi;
        bool _isVisibleNotTask;
        /// <summary>
        /// Every constructor call overwrites this field, so it always points at the most recently
        /// built view model, and nothing in this class resets it to null.
        /// </summary>
        static DetalleEncuestaViewModel instance;

        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Comandos
               
        /// <summary>
        /// Each read of the property builds a new Command around the async method; the lambda is
        /// fire-and-forget, so each method catches its own exceptions.
        /// </summary>
        public ICommand CancelarEncuestaCommand
        {
            get
            {
                return new Command(async () => await CancelarEncuesta());
            }
        }
        public ICommand EnviarEncuestaSICommand
        {
            get
            {
                return new Command(async () => await EnviarEncuestaSI());
            }
        }
        public ICommand EnviarEncuestaNOCommand
        {
            get
            {
                return new Command(async () => await EnviarEncuestaNO());
            }
        }
        #endregion

        #region Propiedades

        public bool IsVisibleDetalle { get; set; }

        public List<EncuestaModel> ListaEncuesta { get; set; }

        public TicketTecnicosModel ModelTecnico { get; set; }
        public EncuestaModel ModelEncuesta { get; set; }

        public string TicketClasificacion { get; set; }
        public string FechaInicio { get; set; }
        public string FechaFinal { get; set; }
        public string IdPrioridad { get; set; }
        public ActivoLicenciaModel ActivoLicencia { get; set; }
        public string DescripcionSolucion { get; set; }
        public string ObservacionEncuesta { get; set; }

        /// <summary>
        /// A change of this flag sets IsVisibleObs and IsVisibleRespNo to its opposite: true hides
        /// the observation and "no" panels, and false shows both. Assigning the current value again
        /// does nothing and raises no event.
        /// </summary>
        public bool IsToggled
        {
            set
            {
                if (_isToggled != value)
                {
                    _isToggled = value;
                    IsVisibleObs = !_isToggled;
                    IsVisibleRespNo = !_isToggled;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsToggled)));
                }
            }
            get { return _isToggled; }
        }

        /// <summary>
        /// This and the following flags raise PropertyChanged only when the stored value actually
        /// changes.
        /// </summary>
        public bool IsVisibleObs
        {
            set
            {
                if (_isVisibleObs != value)
                {
                    _isVisibleObs = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleObs)));
                }
            }
            get { return _isVisibleObs; }
        }

        public bool IsVisibleNotTask
        {
            set
            {
                if (_isVisibleNotTask != value)
                {
                    _isVisibleNotTask = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleNotTask)));
                }
            }
            get { return _isVisibleNotTask; }
        }

        public bool IsVisibleRespSi
        {
            set
            {
                if (_isVisibleRespSi != value)
                {
                    _isVisibleRespSi = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleRespSi)));
                }
            }
            get { return _isVisibleRespSi; }
        }

        public bool IsVisibleRespNo
        {
            set
            {
                if (_isVisibleRespNo != value)
                {
                    _isVisibleRespNo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleRespNo)));
                }
            }
            get { return _isVisibleRespNo; }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// IsVisibleDetalle and the detail fields raise no change events of their own; the load,
        /// which runs after the constructor returns, announces them all once they hold the survey.
        /// </summary>
        public DetalleEncuestaViewModel(TicketTecnicosModel ticket)
        {
            // This runs before the load is started, so GetInstance already returns this object
            // while the survey request is still in flight.
            instance = this;

            apiService = new ApiService();
            navigationService = new NavigationService();
            dialogService = new DialogService();
            // The field starts as false, so this assignment counts as a change: it sets
            // IsVisibleObs and IsVisibleRespNo to false and raises IsToggled.
            IsToggled = true;
            IsVisibleRespSi = true;
            IsVisibleRespNo = false;

            if (ticket != null)
            {
                IsVisibleNotTask = false;
                IsVisibleDetalle = true;
                ModelTecnico = ticket;
                // The returned task is not awaited, so the constructor returns before the survey
                // arrives. ModelEncuesta stays null until the load succeeds, and EnviarEncuestaNO
                // reads it.
                LoadEncuestaAPI(ModelTecnico.Id);
            }
            else
            {
                IsVisibleNotTask = true;
                IsVisibleDetalle = false;

            }
        }
        /// <summary>
        /// With no instance yet, this builds one with a null ticket. That constructor stores itself
        /// in the static field, so later calls return the same no-task view model until another
        /// constructor runs.
        /// </summary>
        public static DetalleEncuestaViewModel GetInstance()
        {
            if (instance == null)
            {
                return new DetalleEncuestaViewModel(null);
            }
            return instance;
        }
        /// <summary>
        /// Goes back one page. A cancellation is ignored silently, and any other exception is
        /// reduced to a generic error alert.
        /// </summary>
        async Task CancelarEncuesta()
        {
            try
            {
                await navigationService.PreviousPage();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// A "yes" answer sends nothing here; it only opens the page registered under this name.
        /// </summary>
        async Task EnviarEncuestaSI()
        {
            try
            {
                await navigationService.NavigateOnPage("PreguntasEncuesta");
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        async Task EnviarEncuestaNO()
        {
            try
            {
                // An empty or null observation stops the "no" answer before any request is made.
                if (string.IsNullOrEmpty(ObservacionEncuesta))
                {
                    await dialogService.ShowAlertAsync("Digite una Observación", "Alerta", "Ok");
                    return;
                }


                // The body keeps the loaded survey's Id, Ticket and Preguntas, takes the user from
                // the App-wide values, and records Satisfecho from the current toggle, which is
                // false whenever the observation field is visible.
                var encuesta = new EncuestaModel
                {
                    Id = ModelEncuesta.Id,
                    Ticket = ModelEncuesta.Ticket,
                    Usuario = new UsuarioModel
                    {
                        Id = App.UserIdSSO,
                        Nombre = App.UserName,
                    },
                    Satisfecho = IsToggled,
                    Estado = true,
                    Preguntas = ModelEncuesta.Preguntas,
                    Observaciones = ObservacionEncuesta,
                };



                // The survey is updated at its own Id, taken from ModelEncuesta, while the state
                // change below uses the ticket Id from ModelTecnico.
                var response = await apiService.Put<EncuestaModel>(
                Constants.UrlFieldService,
                "/api/v1/Tareas/" + ModelEncuesta.Id,
                "Bearer",
                App.Token,
                encuesta);

                // The ticket goes back to pending only after the survey PUT succeeds. When the PUT
                // fails, its message is shown and the page stays open.
                if (response.IsSuccess)
                {
                    // Sets the ticket state to the Constants.Pendiente value, sent with the same
                    // bearer token as the survey PUT.
                    var estadoTicket = new CambiarEstadoModel()
                    {
                        Estado = Constants.Pendiente,
                    };

                    // The success alert and navigation follow only a state change that succeeded.
                    var responseCambioEstado = await apiService.Put<CambiarEstadoModel>(
                        Constants.UrlFieldService,
                        "/api/v1/Ticket/CambiarEstado/" + ModelTecnico.Id,
                        "Bearer",
                        App.Token,
                        estadoTicket);
                    if (!responseCambioEstado.IsSuccess)
                    {
                        await dialogService.ShowAlertAsync(responseCambioEstado.Message, "Error", "Ok");
                        return;
                    }

                    // The success alert is awaited before navigating back, so the page closes only
                    // after the alert returns.
                    await dialogService.ShowSuccessAlert("Encuesta Guardada");
                    await navigationService.PreviousPage();
                }
                else
                {
                    await dialogService.ShowAlertAsync(response.Message, "Error", "Ok");
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// A null id makes this method do nothing, leaving the flags as the constructor set them.
        /// </summary>
        async Task LoadEncuestaAPI(string idTarea)
        {
            try
            {
                if (idTarea != null)
                {
                    // Fetches the survey by the ticket's Id through the same base URL and bearer
                    // token used by the PUT requests.
                    var response = await apiService.Get<EncuestaModel>(
                    Constants.UrlFieldService,
                    "/api/v1/Tareas/GetEncuestaByTicketId/" + idTarea,
                    "Bearer",
                    App.Token);

                    if (response.IsSuccess)
                    {
                        IsVisibleNotTask = false;
                        IsVisibleDetalle = true;

                        // Re-serializes response.Result and parses that JSON as EncuestaModel, so
                        // whatever object Result holds becomes a typed survey.
                        var encuesta = JsonConvert.DeserializeObject<EncuestaModel>(JsonConvert.SerializeObject(response.Result));

                        ModelEncuesta = encuesta;
                        TicketClasificacion = encuesta.Ticket.TicketClasificacion;
                        FechaInicio = encuesta.Ticket.FechaInicio.ToString();
                        FechaFinal = encuesta.Ticket.FechaFinal.ToString();
                        IdPrioridad = encuesta.Ticket.IdPrioridad;
                        ActivoLicencia = encuesta.Ticket.ActivoLicencia;
                        DescripcionSolucion = encuesta.Ticket.DescripcionSolucion;
                        // An empty property name is the INotifyPropertyChanged convention for "all
                        // properties changed", which is what refreshes the plain auto-properties
                        // set above.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                    }
                    else
                    {
                        // A failed GET switches to the no-task panel and leaves ModelEncuesta as
                        // it was.
                        IsVisibleNotTask = true;
                        IsVisibleDetalle = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any exception during the load, including one from a survey without a Ticket,
                // ends here with a generic alert.
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        #endregion

    }

}
