/*
 * Backs a form for creating a service ticket. It loads the company's ticket classifications and
 * the priority list, and receives the chosen site, asset, failure cause and request type as
 * MessagingCenter messages from other pages. Selections cascade: changing the site clears the
 * asset and cause, and choosing an asset enables and fills the cause catalog from the assets
 * handed to RefreshItemsActivos. CreateTaskCommand runs CreateTask, which disables the command,
 * validates the selections, looks up the routing user for the classification and zone, and posts
 * the ticket to the field-service API. The static instance points to the most recently constructed
 * view model, which GetInstance hands out.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Windows.Input;
using System.Collections.ObjectModel;
using FieldServiceMobile.Views;
using System.Net.Http;
using Microsoft.AppCenter.Analytics;

namespace FieldServiceMobile.ViewModels
{
    public class CrearSolicitudViewModel : INotifyPropertyChanged
    {
        #region METODOS DE INTERFAZ
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion METODOS DE INTERFAZ
        #region INSTANCIAS LOCALES
        /// <summary>
        /// Service helpers are created per instance in the constructor; apiService carries every
        /// HTTP call here, each sent with App.Token as a bearer token.
        /// </summary>
        private ApiService apiService;
        private NavigationService navigationService;
        private DialogService dialogService;
        /// <summary>
        /// Assets last supplied through RefreshItemsActivos. LoadCausas searches this list by Id to
        /// reach the selected asset's failure catalog, and it starts empty, so causes stay empty
        /// until assets are supplied.
        /// </summary>
        private List<ActivoTicketProject> ListActivosLicencia = new List<ActivoTicketProject>();
        #endregion INSTANCIAS LOCALES
        #region OBJECTS
        private ObservableCollection<TicketClasificacionModel> _classificationTask;
        private ObservableCollection<PrioridadModel> _prioridad;
        private ObservableCollection<ActivoTicketProject> _activoLicencia;
        private SedeModel _sedeModel;
        private TicketClasificacionModel _clasificacionSelect;
        private string _descripcionSolicitud;
        private ActivoTicketProject _activoLicenciaSelect;
        private PrioridadModel _prioridadSelect;
        private CatalogoDeFalla _causasSelect;
        private bool _isEnableActivo;
        private bool _isEnableCausa;
        private bool _ejecutarbotonSaveSolicitud;
        private ICommand _createTaskCommand;
        /// <summary>
        /// Overwritten by every constructor run, so it refers to the latest view model created.
        /// </summary>
        private static CrearSolicitudViewModel instance;
        #endregion OBJECTS
        #region PROPERTIES
        /// <summary>
        /// Plain auto-property with no change notification: LoadCausas and SedeSelect replace the
        /// list, and a reader must fetch it again to see the new one.
        /// </summary>
        public List<CatalogoDeFalla> ListaCatalogoByActivo { get; set; }
        public ICommand CreateTaskCommand { get { return _createTaskCommand; } }
        /// <summary>
        /// Starts as Constants.Pendiente and is sent unchanged as the ticket state.
        /// </summary>
        public string EstadoSolicitud { get; set; }
        /// <summary>
        /// Filled from the TipoSolicitudTicket message. It is compared with Constants.TipoAveria
        /// and Constants.TipoSolicitud to decide whether an asset is required and which SAP notice
        /// code is sent.
        /// </summary>
        public string TipoSolicitud { get; set; }
        /// <summary>
        /// Both SAP codes come from the company record read by LoadTaskClassification and stay null
        /// until that request succeeds.
        /// </summary>
        public string AveriaCodigoSAP { get; set; }
        public string SolicitudCodigoSAP { get; set; }        

        /// <summary>
        /// Like the other setters in this region, it raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public bool IsEnableActivo
        {
            get => _isEnableActivo;
            set
            {
                if (_isEnableActivo == value)
                {
                    return;
                }

                _isEnableActivo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnableActivo)));
            }
        }
        public bool IsEnableCausa
        {
            get => _isEnableCausa;
            set
            {
                if (_isEnableCausa == value)
                {
                    return;
                }

                _isEnableCausa = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnableCausa)));
            }
        }
        /// <summary>
        /// Cleared by ActivoLicenciaSelect whenever the asset changes, so a cause picked for a
        /// previous asset is dropped.
        /// </summary>
        public CatalogoDeFalla CausasSelect
        {
            get => _causasSelect;
            set
            {
                if (_causasSelect == value)
                {
                    return;
                }

                _causasSelect = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CausasSelect)));
            }
        }
        public PrioridadModel PrioridadSelect
        {
            get => _prioridadSelect;
            set
            {
                if (_prioridadSelect == value)
                {
                    return;
                }

                _prioridadSelect = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrioridadSelect)));
            }
        }
        public TicketClasificacionModel ClasificacionSelect
        {
            get => _clasificacionSelect;
            set
            {
                if (_clasificacionSelect == value)
                {
                    return;
                }

                _clasificacionSelect = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ClasificacionSelect)));
            }
        }
        /// <summary>
        /// A new site invalidates the asset and cause chosen for the old one, so both are cleared
        /// and the cause list is reset before the change is announced. Assigning the same site
        /// again has no effect.
        /// </summary>
        public SedeModel SedeSelect
        {
            get { return _sedeModel; }
            set
            {
                if (_sedeModel != value)
                {
                    _sedeModel = value;
                    // Going through the property setter also disables cause selection and clears
                    // CausasSelect.
                    ActivoLicenciaSelect = null;
                    CausasSelect = null;
                    ListaCatalogoByActivo = new List<CatalogoDeFalla>();
                    ListaCatalogoByActivo.Clear();
                    if (ActivoLicenciaSelect == null)
                    {
                        IsEnableCausa = false;
                    }
                    else
                    {
                        IsEnableCausa = true;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SedeSelect)));
                }
            }
        }
        public string DescripcionSolicitud
        {
            get => _descripcionSolicitud;
            set
            {
                if (_descripcionSolicitud == value)
                {
                    return;
                }

                _descripcionSolicitud = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DescripcionSolicitud)));
            }
        }
        /// <summary>
        /// The setter enables cause selection for a non-null asset and disables it for null.
        /// Changing the asset drops the cause, but only LoadCausas rebuilds the cause catalog.
        /// </summary>
        public ActivoTicketProject ActivoLicenciaSelect
        {
            get => _activoLicenciaSelect;
            set
            {

                if (_activoLicenciaSelect != value)
                {
                    _activoLicenciaSelect = value;
                    if (_activoLicenciaSelect == null)
                    {
                        IsEnableCausa = false;
                    }
                    else
                    {
                        IsEnableCausa = true;
                    }
                    CausasSelect = null;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActivoLicenciaSelect)));
                }
            }
        }
        public ObservableCollection<TicketClasificacionModel> ClassificationTask
        {
            get => _classificationTask;
            set
            {
                if (_classificationTask == value)
                {
                    return;
                }

                _classificationTask = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ClassificationTask)));
            }
        }
        public ObservableCollection<ActivoTicketProject> ActivoLicencia
        {
            get => _activoLicencia;
            set
            {
                if (_activoLicencia == value)
                {
                    return;
                }

                _activoLicencia = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActivoLicencia)));
            }
        }
        public ObservableCollection<PrioridadModel> Prioridad
        {
            get => _prioridad;
            set
            {
                if (_prioridad == value)
                {
                    return;
                }

                _prioridad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Prioridad)));
            }
        }
        
        /// <summary>
        /// Gate for CreateTaskCommand's CanExecute. Changing it alone does not refresh the button,
        /// so callers also call ChangeCanExecute.
        /// </summary>
        public bool IsEjecutarBotonSaveSolicitud
        {
            get => _ejecutarbotonSaveSolicitud;
            set
            {
                if (_ejecutarbotonSaveSolicitud == value)
                {
                    return;
                }
                _ejecutarbotonSaveSolicitud = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEjecutarBotonSaveSolicitud)));
            }
        }
        #endregion PROPERTIES
        /// <summary>
        /// Returns the same flag the command's CanExecute lambda reads; the argument is ignored.
        /// </summary>
        private bool EvaluacionEstadoBoton(object nothing)
        {
            return IsEjecutarBotonSaveSolicitud;
        }
        public CrearSolicitudViewModel()
        {
            try
            {
                // Recorded first, so GetInstance returns this object even if later setup throws
                // and is swallowed below.
                instance = this;
                apiService = new ApiService();
                navigationService = new NavigationService();
                dialogService = new DialogService();
                EstadoSolicitud = Constants.Pendiente;
                // The button starts enabled, while the asset and cause pickers stay disabled until
                // a site and then an asset arrive.
                IsEnableActivo = false;
                IsEnableCausa = false;
                IsEjecutarBotonSaveSolicitud = true;

                // CanExecute reads IsEjecutarBotonSaveSolicitud, which CreateTask clears at its
                // start to block a second tap while a submission is in flight.
                _createTaskCommand = new Command(async () => await CreateTask(), () => IsEjecutarBotonSaveSolicitud);
                
                // Each subscription is queued to the main thread rather than made immediately, so
                // a message sent before the queued action runs is not received by this instance.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The cause sent from the picker page becomes the selection directly; a null
                    // message clears it.
                    MessagingCenter.Subscribe<CatalogoDeFalla>(this, "CatalogoModelMessaging", (message) =>
                    {
                        CausasSelect = message;
                    });
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Subscribe<ActivoTicketProject>(this, "ActivoModelMessaging", (message) =>
                    {
                        // Setting the asset clears the old cause. For a non-null asset the catalog
                        // is then rebuilt from ListActivosLicencia, so RefreshItemsActivos must
                        // have supplied the assets first or the list comes out empty.
                        ActivoLicenciaSelect = message;
                        if (ActivoLicenciaSelect != null)
                        {
                            IsEnableCausa = true;
                            LoadCausas();
                        }
                    });
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Subscribe<SedeModel>(this, "SedeModelMessaging", (message) =>
                    {
                        // Changing the site clears asset and cause. A non-null site enables the
                        // asset picker, while a null site leaves IsEnableActivo as it was.
                        SedeSelect = message;
                        if (SedeSelect != null)
                        {
                            IsEnableActivo = true;
                        }
                    });
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Subscribe<string>(this, "TipoSolicitudTicket", (message) =>
                    {
                        // Kept as a raw string and compared later against the request-type
                        // constants.
                        TipoSolicitud = message;
                    });
                });
                // ClassificationTask, Prioridad, App.EmpresaID and both SAP codes are set when the
                // load's request answers; the bound lists announce themselves.
                LoadTaskClassification();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
        }
        #region SINGLETON

        /// <summary>
        /// Returns the latest constructed view model. When none exists yet it builds one, whose
        /// constructor stores itself in instance, so later calls get that same object.
        /// </summary>
        public static CrearSolicitudViewModel GetInstance()
        {
            if (instance == null)
            {
                return new CrearSolicitudViewModel();
            }

            return instance;
        }
        #endregion SINGLETON
        /// <summary>
        /// Método asincrono que se encarga de obtener la lista de activos licencia de tickets y guardarlos en una lista local.
        /// </summary>
        public async void RefreshItemsActivos(List<ActivoTicketProject> activo)
        {
            try
            {
                // An empty list is ignored and the previous assets are kept; a null list throws
                // and ends in the error alert.
                if (activo.Count > 0)
                {
                    ListActivosLicencia.Clear();
                    // The field now refers to the caller's list object itself.
                    ListActivosLicencia = activo;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Método asincrono que se encarga de retornar un usuario enruttador.
        /// </summary>
        public async Task<string> AsignarEnrrutador()
        {
            // Stays empty when the routing request fails, and the ticket is then sent with an
            // empty IdEnrrutador.
            var enrrutador = "";
            //Obtenemos el usuario enrrutador
            EnrrutadorZonaModel enrrutadorZona = new EnrrutadorZonaModel();
            // Both values dereference the selections, so a missing classification, site or site
            // zone throws. There is no try here, so the exception reaches CreateTask's handler.
            ClasificacionZonaModel datos = new ClasificacionZonaModel()
            {
                Clasificacion = ClasificacionSelect.Descripcion,
                Zona = (SedeSelect.Zona.Descripcion).ToString(),
            };
            Response responsesirv = await apiService.GetData<EnrrutadorZonaModel, ClasificacionZonaModel>(Constants.UrlFieldService, "/api/v1/EnrrutadorZona/GetByZona/", "Bearer", App.Token, datos);
            if (responsesirv.IsSuccess)
            {
                // The untyped Result is serialized and parsed again to obtain a typed
                // EnrrutadorZonaModel.
                enrrutadorZona = JsonConvert.DeserializeObject<EnrrutadorZonaModel>(JsonConvert.SerializeObject(responsesirv.Result));
                // The answer must contain Usuario, otherwise this line throws.
                enrrutador = enrrutadorZona.Usuario.Id.ToString();
            }

            return enrrutador;
        }
        /// <summary>
        /// Called from the constructor without being awaited, so its errors are caught here and
        /// shown as the generic alert.
        /// </summary>
        private async Task LoadTaskClassification()
        {
            try
            {
                EmpresaModel empresa = new EmpresaModel();
                List<TicketClasificacionModel> clasificacion = new List<TicketClasificacionModel>();
                // The company is fetched by App.CompanyID. Its Id is then stored in App.EmpresaID
                // and later sent as the ticket's Empresa.
                Response responsesirv = await apiService.Get<EmpresaModel>(Constants.UrlFieldService, "/api/v1/Empresa/GetByIdSSO/" + App.CompanyID, "Bearer", App.Token);
                if (responsesirv.IsSuccess)
                {
                    empresa = JsonConvert.DeserializeObject<EmpresaModel>(JsonConvert.SerializeObject(responsesirv.Result));
                    // Classifications are sorted by Descripcion before binding; for example "Red"
                    // and "Acceso" are shown as "Acceso", "Red".
                    clasificacion = empresa.TicketClasificacion.OrderBy(x => x.Descripcion).ToList();
                    App.EmpresaID = empresa.Id;
                    AveriaCodigoSAP = empresa.CodigoAveriaSap;
                    SolicitudCodigoSAP = empresa.CodigoSolicitudSap;
                    ClassificationTask = new ObservableCollection<TicketClasificacionModel>(clasificacion);
                }

                // Priorities come from the already loaded App.ListaPrioridad whether or not the
                // company request succeeded. An empty list leaves Prioridad unset.
                if (App.ListaPrioridad.Count > 0)
                {
                    List<PrioridadModel> prioridad = App.ListaPrioridad.OrderBy(x => x.Descripcion).ToList();

                    Prioridad = new ObservableCollection<PrioridadModel>(prioridad);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Método asincrono que se encarga de obtener la lista de catalogo de fallas por activo licencia seleccioando en los tickets. Llena la lista local ListaCatalogoByActivo, que contendra los datos de catalogo falla
        /// </summary>
        public async void LoadCausas()
        {
            try
            {
                // With no selected asset, the current cause list is left untouched.
                if (ActivoLicenciaSelect != null)
                {
                    // The selected asset is matched by Id against ListActivosLicencia, which holds
                    // the category data; only the first match is used.
                    List<ActivoTicketProject> activos = ListActivosLicencia.Where(a => a.Id == ActivoLicenciaSelect.Id).ToList();
                    if (activos.Count > 0)
                    {
                        // Causes are ordered by Descripcion, so "Ruido" and "Fuga" become "Fuga",
                        // "Ruido". A null Categoria or catalog throws and shows the generic alert.
                        var causasOredered = activos.FirstOrDefault().Categoria.CatalogoFallas.OrderBy(x => x.Descripcion).ToList();
                        ListaCatalogoByActivo = new List<CatalogoDeFalla>();
                        foreach (var item in causasOredered)
                        {
                            ListaCatalogoByActivo.Add(item);
                        }
                    }
                    else
                    {
                        // An asset that is not in the supplied list yields an empty cause catalog.
                        ListaCatalogoByActivo = new List<CatalogoDeFalla>();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        /// <summary>
        /// Método que cambia el estado de la propiedad IsEjecutarBotonSaveSolicitud a true.
        /// </summary>
        private void ActivarBotonGuardarSolicitud()
        {
            // The flag must be set before ChangeCanExecute, because the command re-reads it to
            // decide whether the button is enabled.
            IsEjecutarBotonSaveSolicitud = true;
            ((Command)CreateTaskCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Método asincrono que se encarga de  guardar un registro nuevo de ticket.
        /// </summary>
        private async Task CreateTask()
        {
            try
            {
                // Disabling first stops the bound button from starting a parallel submission
                // during the awaits below. Every exit path, including both catch blocks,
                // re-enables it.
                IsEjecutarBotonSaveSolicitud = false;
                ((Command)CreateTaskCommand).ChangeCanExecute();

                var causas = new List<CatalogoDeFalla>();
                var ticketCodigoSAP = "";
                // Validation stops at the first missing field, shows its alert and re-enables the
                // button. The order is classification, site, asset (breakdowns only), description,
                // priority.
                if (string.IsNullOrEmpty(ClasificacionSelect?.Descripcion))
                {
                    await dialogService.ShowAlertAsync("Debe seleccionar una clasificación", "Alerta", "Ok");
                    ActivarBotonGuardarSolicitud();
                    return;
                }

                if (string.IsNullOrEmpty(SedeSelect?.Id))
                {
                    await dialogService.ShowAlertAsync("Debe seleccionar una sede", "Alerta", "Ok");
                    ActivarBotonGuardarSolicitud();
                    return;
                }

                // An asset is only required for the breakdown request type.
                if (TipoSolicitud == Constants.TipoAveria)
                {
                    if (string.IsNullOrEmpty(ActivoLicenciaSelect?.Id))
                    {
                        await dialogService.ShowAlertAsync("Debe seleccionar un activo licencia", "Alerta", "Ok");
                        ActivarBotonGuardarSolicitud();
                        return;
                    }
                }

                if (string.IsNullOrEmpty(DescripcionSolicitud))
                {
                    await dialogService.ShowAlertAsync("Debe digitar una descripción", "Alerta", "Ok");
                    ActivarBotonGuardarSolicitud();
                    return;
                }

                if (string.IsNullOrEmpty(PrioridadSelect?.Descripcion))
                {
                    await dialogService.ShowAlertAsync("Debe seleccionar una prioridad", "Alerta", "Ok");
                    ActivarBotonGuardarSolicitud();
                    return;
                }

                // The SAP notice class follows the request type; any other type, or none, sends an
                // empty string.
                if (!string.IsNullOrEmpty(TipoSolicitud) && TipoSolicitud == Constants.TipoAveria)
                {
                    ticketCodigoSAP = AveriaCodigoSAP;
                }
                else if (!string.IsNullOrEmpty(TipoSolicitud) && TipoSolicitud == Constants.TipoSolicitud)
                {
                    ticketCodigoSAP = SolicitudCodigoSAP;
                }
                // The site must have a Zona, otherwise this throws and the generic error alert is
                // shown.
                SedeActivoLicenciaModel sed = new SedeActivoLicenciaModel()
                {
                    Id = SedeSelect.Id,
                    NombreSede = SedeSelect.Nombre,
                    Zona = (SedeSelect.Zona.Descripcion).ToString(),
                };
                // For other request types the asset fields are sent as empty strings. For a
                // breakdown, ActivoLicenciaSelect.Categoria must be non-null.
                ActivoLicenciaModel atl = new ActivoLicenciaModel()
                {
                    IdActivo = TipoSolicitud == Constants.TipoAveria ? ActivoLicenciaSelect.Id : "",
                    NombreActivoLicencia = TipoSolicitud == Constants.TipoAveria ? ActivoLicenciaSelect.Descripcion : "",
                    Categoria = TipoSolicitud == Constants.TipoAveria ? (ActivoLicenciaSelect.Categoria.Descripcion).ToString() : ""
                };

                // Creator data comes from the signed-in user's values kept on App.
                UsuarioTicketModel us = new UsuarioTicketModel()
                {
                    Id = App.UserIdSSO,
                    Email = App.EmailUser,
                    Nombre = App.UserName,
                };
                // At most one cause is sent, and only its Descripcion is copied into a new catalog
                // entry.
                if (CausasSelect != null)
                {
                    CatalogoDeFalla cf = new CatalogoDeFalla()
                    {
                        Descripcion = CausasSelect.Descripcion
                    };
                    causas.Add(cf);
                }

                TicketModel reg = new TicketModel();
                reg.TicketClasificacion = ClasificacionSelect.Descripcion;
                reg.Sede = sed;
                // The priority is identified by its Descripcion.
                reg.IdPrioridad = PrioridadSelect.Descripcion;
                reg.ActivoLicencia = atl;
                reg.TicketDescripcion = DescripcionSolicitud;
                reg.Estado = EstadoSolicitud;
                reg.Causas = causas;
                reg.UsuarioCreador = us;
                // The routing lookup runs only after validation, so the classification and site it
                // reads are known to be set.
                var id = await AsignarEnrrutador();
                reg.IdEnrrutador = id;
                reg.Empresa = App.EmpresaID;
                // Both start and end take the device's local time at submission.
                reg.start = DateTime.Now;
                reg.end = DateTime.Now;
                reg.ClaseAviso = ticketCodigoSAP;

                Response responsesirv = await apiService.PostInt(Constants.UrlFieldService, "/api/v1/Ticket/", "Bearer", App.Token, reg);
                if (responsesirv.IsSuccess)
                {
                    await dialogService.ShowSuccessAlert("Solicitud creada");
                    // Clearing the site through its setter also resets the asset, the cause and
                    // the cause list.
                    SedeSelect = null;
                    ClasificacionSelect = null;
                    PrioridadSelect = null;
                    ActivoLicenciaSelect = null;
                    CausasSelect = null;
                    DescripcionSolicitud = "";
                    ticketCodigoSAP = "";
                }
                // Reached on both outcomes; a non-success response keeps the filled-in form so it
                // can be sent again.
                ActivarBotonGuardarSolicitud();
            }
            catch (OperationCanceledException)
            {
                // A cancelled request re-enables the button without showing any message.
                ActivarBotonGuardarSolicitud();
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
                ActivarBotonGuardarSolicitud();
            }
        }
    }
}
