/*
 * Records an impediment on a pending task, on the server when a connection exists or only in local
 * storage otherwise. The constructor captures the task, the current user name and the current time
 * as text. CreateImpediment builds an ImpedimentoTecnicoModel from these and the typed event,
 * updates the task, saves it through DataService and refreshes the shared TareaPendienteViewModel
 * before going back. Offline, it also stores a TicketSolucionModel for the task when none exists.
 * A failed server call shows the server message and keeps the page open so the user can retry.
 */
namespace FieldServiceMobile.ViewModels
{
    using Models;
    using Services;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class CrearImpedimentoViewModel : INotifyPropertyChanged
    {
        #region Atributos

        private ApiService apiService;

        private DataService dataService;

        private DialogService dialogService;

        private NavigationService navigationService;

        private ObservableCollection<ImpedimentoTecnicoModel> _items;

        /// <summary>
        /// The task passed to the constructor; CreateImpediment changes its Impedimento and status
        /// fields and saves it.
        /// </summary>
        private TareaPendiente TareaPendienteTec;

        private bool _IsRepuesto;

        #endregion

        #region Eventos

        public string CreateUserName { get; set; }

        public string DateCreate { get; set; }

        public string EventImpediment { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CreateImpedimentCommand
        {
            get { return new Command(async () => await CreateImpediment()); }
        }

        public ObservableCollection<ImpedimentoTecnicoModel> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(Items)));
                    }
                }
            }
        }

        public bool IsRepuesto
        {
            get
            {
                return this._IsRepuesto;
            }

            set
            {
                if (this._IsRepuesto != value)
                {
                    this._IsRepuesto = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(IsRepuesto)));
                    }
                }
            }
        }

        #endregion

        #region Constructores

        public CrearImpedimentoViewModel(TareaPendiente tareaPendiente)
        {
            try
            {
                apiService = new ApiService();
                dialogService = new DialogService();
                navigationService = new NavigationService();
                dataService = new DataService();

                this.TareaPendienteTec = tareaPendiente;
                this.CreateUserName = App.UserName;
                // Stored as text in the current culture and parsed back later with
                // Convert.ToDateTime, so fractions of a second are dropped.
                this.DateCreate = DateTime.Now.ToString();
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {

            }            
        }

        #endregion

        #region Metodos

        private async Task CreateImpediment()
        {
            try
            {
                // Shared instance whose list is refreshed after a successful save, online or
                // offline.
                TareaPendienteViewModel tareaPendienteVM = TareaPendienteViewModel.GetInstance();

                // The connection is checked before the event is validated, so the check runs even
                // when the text is empty.
                Response conexion = await apiService.CheckConnection();

                // A null or empty event stops here with an alert; text made only of spaces passes.
                if (string.IsNullOrEmpty(EventImpediment))
                {
                    await this.dialogService.ShowAlertAsync("Digite el evento", "Alerta", "Ok");
                    return;
                }

                // Fecha is parsed from DateCreate in the current culture, the same culture that
                // formatted it.
                ImpedimentoTecnicoModel modelImpedimento = new ImpedimentoTecnicoModel
                {
                    Usuario = CreateUserName,
                    Fecha = Convert.ToDateTime(DateCreate),
                    Evento = EventImpediment,
                };

                if (conexion.IsSuccess)
                {
                    // PUT to the task's Id with the bearer token and the model as the body.
                    Response response = await this.apiService.Put(
                        Constants.UrlFieldService, "/api/v1/Ticket/CrearImpedimento/" + TareaPendienteTec.Id,
                        "Bearer", App.Token, modelImpedimento);

                    if (response.IsSuccess)
                    {
                        // Result is read as a boolean: a null result counts as false, and true
                        // means the server created the impediment.
                        if (Convert.ToBoolean(response.Result))
                        {
                            TareaPendienteTec.Impedimento = modelImpedimento;
                            TareaPendienteTec.Estado = Constants.Pendiente;
                            // Set false when the server stored the impediment; the offline branch
                            // sets it true instead.
                            TareaPendienteTec.EstadoImpedimento = false;
                            dataService.InsertOrUpdate(modelImpedimento);
                            dataService.UpdateWithChildren(TareaPendienteTec);


                            // The shared list gets the updated task so the previous page shows it
                            // without reloading.
                            tareaPendienteVM.RefreshItemsImpediment(TareaPendienteTec);                                                        

                            await this.dialogService.ShowSuccessAlert("Impedimento Creado");
                            await this.navigationService.PreviousPage();
                        }
                        else
                        {
                            // A false result still leaves the page, unlike a failed response.
                            await this.dialogService.ShowProgressError("Impedimento no Creado");
                            await this.navigationService.PreviousPage();
                        }
                    }
                    else
                    {
                        // The page stays open here, so the user can retry with the same text.
                        await this.dialogService.ShowAlertAsync(response.Message, "Error", "Ok");
                        return;
                    }
                }
                else
                {
                    TareaPendienteTec.Impedimento = modelImpedimento;
                    TareaPendienteTec.Estado = Constants.Pendiente;
                    // True marks an impediment saved only on the device.
                    TareaPendienteTec.EstadoImpedimento = true;
                    dataService.InsertOrUpdate(modelImpedimento);
                    // The value UpdateWithChildren returns decides success in this branch; null is
                    // treated as the task not being stored.
                    TareaPendiente tareaPendient = dataService.UpdateWithChildren(TareaPendienteTec);

                    // Keyed by the task's Id, with PendingSyncApi set so the ticket is picked up
                    // for later upload; a solution already stored for the task is kept.
                    TicketSolucionModel Solucion = new TicketSolucionModel
                    {
                        Id = TareaPendienteTec.Id,
                        PendingSyncApi = true,
                    };

                    if (tareaPendient != null && dataService.FindWithChildren<TicketSolucionModel>(Solucion.Id, false) == null)
                    {
                        dataService.InsertOrUpdate(Solucion);
                    }

                    if (tareaPendient != null)
                    {
                        tareaPendienteVM.RefreshItemsImpediment(TareaPendienteTec);

                        await this.dialogService.ShowSuccessAlert("Impedimento Creado");
                        await this.navigationService.PreviousPage();
                    }
                    else
                    {
                        // Both outcomes of the offline save leave the page.
                        await this.dialogService.ShowProgressError("Impedimento no Creado");
                        await this.navigationService.PreviousPage();
                    }
                }                
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                // Any other thrown error shows a generic alert and stays on the page.
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        #endregion

    }
}
