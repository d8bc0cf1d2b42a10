/*
 * Lists the assets of the site chosen in the shared CrearSolicitudViewModel, lets the user narrow
 * them by text and sends the picked one back to the previous page. GetActivos fetches the site's
 * assets from the field-service API, sorts them by Descripcion and keeps two copies:
 * ListFilterActivo as the full source and ActivoLicencia as the bound list. SearchActivo rebuilds
 * ActivoLicencia from that source on each filter change. Setting ActivoLicenciaSelect publishes
 * the item through MessagingCenter and navigates back. A search can only show what the last
 * GetActivos call put into ListFilterActivo.
 */
namespace FieldServiceMobile.ViewModels
{
    using Models;
    using Newtonsoft.Json;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class ActivoLicenciaViewModel : INotifyPropertyChanged
    {
        #region Atributos

        private ApiService apiService;

        private DialogService dialogService;

        private NavigationService navigationService;

        private ObservableCollection<ActivoTicketProject> _ActivoLicencia;

        private ActivoTicketProject _ActivoLicenciaSelect;

        private bool _isBusy;

        private string _FilterActivo;

        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SearchListCommand
        {
            get
            {
                // Each read builds a new Command, and the search it runs uses whatever
                // FilterActivo holds at that moment.
                return new Command(async () => await SearchActivo());
            }
        }

        public ICommand RefreshListCommand
        {
            // Reloads from the API, which also clears and refills the search source.
            get { return new Command(async () => await GetActivos()); }
        }

        public string FilterActivo
        {
            get
            {
                return this._FilterActivo;
            }

            set
            {
                // Only a changed value starts a search; the search is queued on the main thread
                // and reads the field already set below, so it sees the new text.
                if (this._FilterActivo != value)
                {
                    this._FilterActivo = value;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SearchActivo();
                    });

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(FilterActivo)));
                    }
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            set
            {
                if (this._isBusy != value)
                {
                    this._isBusy = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(IsBusy)));
                    }
                }
            }
        }

        public ActivoTicketProject ActivoLicenciaSelect
        {
            get
            {
                return this._ActivoLicenciaSelect;
            }

            set
            {
                // Compared by reference, so choosing the item already selected does nothing; a new
                // item is queued for ActivoSeleccion, which sends it back and leaves the page.
                if (this._ActivoLicenciaSelect != value)
                {
                    this._ActivoLicenciaSelect = value;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.ActivoSeleccion(_ActivoLicenciaSelect);
                    });

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(ActivoLicenciaSelect)));
                    }
                }
            }
        }

        public ObservableCollection<ActivoTicketProject> ActivoLicencia
        {
            get
            {
                return this._ActivoLicencia;
            }

            set
            {
                if (this._ActivoLicencia != value)
                {
                    this._ActivoLicencia = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(ActivoLicencia)));
                    }
                }
            }
        }

        /// <summary>
        /// Full unfiltered list from the last load; SearchActivo builds ActivoLicencia from it and
        /// never changes it.
        /// </summary>
        private List<ActivoTicketProject> ListFilterActivo = new List<ActivoTicketProject>();

        #endregion

        #region Constructores

        public ActivoLicenciaViewModel()
        {
            apiService = new ApiService();
            dialogService = new DialogService();
            navigationService = new NavigationService();

            // The first load fills the bound list when its request answers.
            GetActivos();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Reads the site from the shared CrearSolicitudViewModel instance, so SedeSelect there
        /// decides what is loaded; with no site selected no request is made.
        /// </summary>
        private async Task GetActivos()
        {
            try
            {
                CrearSolicitudViewModel solicitudVM = CrearSolicitudViewModel.GetInstance();
                SedeModel sedeSelect = solicitudVM.SedeSelect;
                List<ActivoTicketProject> listActivosSend = new List<ActivoTicketProject>();
                // Cleared before the request, so if no site is selected or the call fails, the
                // search source is empty while ActivoLicencia keeps its previous items.
                ListFilterActivo.Clear();

                IsBusy = true;

                if (sedeSelect != null)
                {
                    List<ActivoTicketProject> activoTickets = new List<ActivoTicketProject>();

                    // The site Id is appended to the path, e.g. Id 7 gives
                    // /api/v1/Activos/GetBySede/7, and the call carries the app's bearer token.
                    Response response = await apiService.GetList<ActivoTicketProject>(
                    Constants.UrlFieldService, "/api/v1/Activos/GetBySede/"+ sedeSelect.Id, "Bearer", App.Token);

                    if (response.IsSuccess)
                    {
                        // Result comes back as an untyped object, so it is serialized to JSON and
                        // read again to get typed ActivoTicketProject items.
                        activoTickets = JsonConvert.DeserializeObject<List<ActivoTicketProject>>(JsonConvert.SerializeObject(response.Result));

                        // Sorted once here, so both the bound list and every filtered result keep
                        // alphabetical order by Descripcion.
                        activoTickets= activoTickets.OrderBy(x => x.Descripcion).ToList();

                        ActivoLicencia = new ObservableCollection<ActivoTicketProject>(activoTickets);
                        foreach (var val in activoTickets)
                        {
                            listActivosSend.Add(val);
                            ListFilterActivo.Add(val);
                        }
                        // The same sorted items go to the request view model in a list of their
                        // own, separate from the search source.
                        solicitudVM.RefreshItemsActivos(listActivosSend);
                    }
                }

                IsBusy = false;
            }

            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                // A response that is not successful raises no exception and shows no alert; only
                // thrown errors reach this handler.
                IsBusy = false;
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        /// <summary>
        /// A null activo does nothing, so clearing the selection neither sends a message nor
        /// navigates.
        /// </summary>
        private async Task ActivoSeleccion(ActivoTicketProject activo)
        {
            try
            {
                if (activo != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The asset itself is the sender, so a subscriber must register for
                        // ActivoTicketProject with this message name to receive it.
                        MessagingCenter.Send(activo, "ActivoModelMessaging");
                    });

                    // Returns to the page that opened the list once the message has been queued.
                    await this.navigationService.PreviousPage();                
                }
            }
            catch (OperationCanceledException)
            {

            }
            catch (Exception ex)
            {
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        private async Task SearchActivo()
        {
            try
            {
                IsBusy = true;                
                // A null or empty filter restores the full list.
                if (string.IsNullOrEmpty(this.FilterActivo))
                {
                    this.ActivoLicencia = new ObservableCollection<ActivoTicketProject>(this.ListFilterActivo);
                }
                else
                {
                    // Case-insensitive substring match with both texts lowered, e.g. filter "imp"
                    // matches Descripcion "Impresora"; a new collection replaces the bound one
                    // instead of editing it.
                    this.ActivoLicencia = new ObservableCollection<ActivoTicketProject>(this.ListFilterActivo.Where(x => x.Descripcion.ToLower().Contains(this.FilterActivo.ToLower())));
                }
                IsBusy = false;
            }            
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
               
            }
        }

        #endregion

    }
}
