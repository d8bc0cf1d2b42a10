/*
 * Lets the user pick one of the company's sites. The constructor blocks until the first download
 * finishes. ListFilterSede keeps the full list sorted by name, while Sede is the filtered copy the
 * page shows. Typing in FilterSede filters on the main thread, and setting SedeSelect publishes
 * the site through MessagingCenter and goes back a page.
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

    /// <summary>
    /// The company's sites for a new request, filtered on the name; the chosen one is published
    /// as "SedeModelMessaging" and the page goes back, as ActivoLicenciaViewModel does for assets.
    /// </summary>
    public class SedeViewModel : INotifyPropertyChanged
    {
        #region Atributos
        private ApiService apiService;
        private DialogService dialogService;
        private NavigationService navigationService;
        private ObservableCollection<SedeModel> _Sede;
        private SedeModel _SedeSelect;
        private string _FilterSede;
        private bool _isBusy;
        /// <summary>
        /// Starts empty, so before a successful download the search has nothing to filter.
        /// </summary>
        private List<SedeModel> ListFilterSede = new List<SedeModel>();
        #endregion

        #region Eventos
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SearchListCommand
        {
            // The search always runs on the full list, so a shorter filter brings back entries a
            // longer one hid.
            get { return new Command(async () => await SearchSede()); }
        }

        public ICommand RefreshListCommand
        {
            get { return new Command(async () => await GetSedes()); }
        }

        public string FilterSede
        {
            get { return _FilterSede; }
            set
            {
                // Only a real change starts a search. Setting the same text again does nothing.
                if (_FilterSede != value)
                {
                    _FilterSede = value;
                    Device.BeginInvokeOnMainThread(async () => await SearchSede());
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterSede)));
                }
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
                }
            }
        }

        public SedeModel SedeSelect
        {
            get { return _SedeSelect; }
            set
            {
                // Choosing the same site again sends no second message.
                if (_SedeSelect != value)
                {
                    _SedeSelect = value;
                    Device.BeginInvokeOnMainThread(async () => await SedeSeleccion(_SedeSelect));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SedeSelect)));
                }
            }
        }

        public ObservableCollection<SedeModel> Sede
        {
            get { return _Sede; }
            set
            {
                if (_Sede != value)
                {
                    _Sede = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Sede)));
                }
            }
        }
        #endregion

        #region Constructores
        public SedeViewModel()
        {
            apiService = new ApiService();
            dialogService = new DialogService();
            navigationService = new NavigationService();
            // Task.Run(...).Wait() holds the constructor until GetSedes ends, so the first list is
            // in place when the page binds.
            Task.Run(async () => { await GetSedes(); }).Wait();
        }
        #endregion

        #region Metodos
        private async Task GetSedes()
        {
            try
            {
                IsBusy = true;
                Response response = await apiService.GetList<SedeModel>(Constants.UrlFieldService, "/api/v1/Sede/GetByEmpresa/" + App.EmpresaID, "Bearer", App.Token);
                // A refused call keeps the previous lists and shows no alert. Only an exception
                // reaches the catch.
                if (response.IsSuccess)
                {
                    // Sorted once here. SearchSede keeps that order because Where keeps the order
                    // of its source.
                    ListFilterSede = ((List<SedeModel>)response.Result).OrderBy(x => x.Nombre).ToList();
                    Sede = new ObservableCollection<SedeModel>(ListFilterSede);
                }
                IsBusy = false;
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        private async Task SedeSeleccion(SedeModel sede)
        {
            // A null site, as when the selection is cleared, neither sends a message nor
            // navigates.
            if (sede != null)
            {
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(sede, "SedeModelMessaging"));
                await navigationService.PreviousPage();
            }
        }

        private async Task SearchSede()
        {
            IsBusy = true;
            // Case-insensitive substring match: filter "nor" keeps "Norte" and "Sede Norte". An
            // empty filter shows the whole list.
            Sede = new ObservableCollection<SedeModel>(string.IsNullOrEmpty(FilterSede) ? ListFilterSede
                : ListFilterSede.Where(x => x.Nombre.ToLower().Contains(FilterSede.ToLower())));
            IsBusy = false;
        }
        #endregion
    }
}
