/*
 * Loads the requests the signed-in user created from the field-service API and shows either them
 * or the empty panel, through bindable properties that each raise PropertyChanged. The constructor
 * and RefreshListCommand both run LoadSolicitudes. Setting SelectCliente to a request starts
 * VerDetalle on the main thread, which navigates, sends the ticket and then clears the selection.
 * ResponderEncuestaCommand pushes the survey page for the ticket given as the command parameter.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using FieldServiceMobile.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The requests the signed-in user created, read from the API. Selecting one opens its detail
    /// and sends it as "DetalleSolicitudMessaging"; the solved ones not yet surveyed offer the
    /// satisfaction survey (IsVisibleEncuesta).
    /// </summary>
    public class TareaPendienteClienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Services
        /// <summary>
        /// Each view model creates its own service instances along with itself.
        /// </summary>
        ApiService apiService = new ApiService();
        DialogService dialogService = new DialogService();
        NavigationService navigationService = new NavigationService();
        #endregion

        #region Attributes
        ObservableCollection<TicketTecnicosModel> _items;
        TicketTecnicosModel _selectCliente;
        bool _isBusy;
        bool _IsVisibleNotTask;
        bool _isVisibleList;
        #endregion

        #region Constructor
        public TareaPendienteClienteViewModel()
        {
            // Loading is queued on the main thread, so the constructor returns before the list
            // arrives, and Items stays null until LoadSolicitudes sets it.
            Device.BeginInvokeOnMainThread(async () => await LoadSolicitudes());
        }
        #endregion

        #region Property
        public ObservableCollection<TicketTecnicosModel> Items
        {
            get { return _items; }
            set { _items = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items))); }
        }
        public TicketTecnicosModel SelectCliente
        {
            get { return _selectCliente; }
            set
            {
                _selectCliente = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectCliente)));
                // VerDetalle ends by setting SelectCliente back to null. This check makes that
                // second pass only clear the selection, so the same request can be tapped again.
                if (value != null)
                {
                    Device.BeginInvokeOnMainThread(async () => await VerDetalle(value));
                }
            }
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
            // A new Command is built on every read of this property, and each one reloads the
            // list.
            get { return new Command(async () => await LoadSolicitudes()); }
        }
        public ICommand ResponderEncuestaCommand
        {
            // The tapped ticket arrives as the command parameter and is handed to
            // DetalleEncuestaPage's constructor.
            get { return new Command<TicketTecnicosModel>(async (ticket) => await Application.Current.MainPage.Navigation.PushAsync(new DetalleEncuestaPage(ticket))); }
        }
        #endregion

        #region Method
        async Task LoadSolicitudes()
        {
            IsBusy = true;
            var solicitudes = new List<TicketTecnicosModel>();
            // No connection check comes first here, so any unsuccessful response takes the alert
            // branch.
            var response = await apiService.GetList<TicketTecnicosModel>(Constants.UrlFieldService, "/api/v1/Ticket/GetByUsuarioCreador/" + App.UserIdSSO, "Bearer", App.Token);
            if (response.IsSuccess)
            {
                solicitudes = (List<TicketTecnicosModel>)response.Result;
            }
            else
            {
                // After the alert, the list below is filled from the still-empty list, which shows
                // the empty panel.
                await dialogService.ShowAlertAsync(response.Message, "Error", "Ok");
            }
            Items = new ObservableCollection<TicketTecnicosModel>(solicitudes);
            // Exactly one of the list and the empty panel is visible: 3 requests give
            // isVisibleList true and IsVisibleNotTask false, and 0 requests give the reverse.
            isVisibleList = solicitudes.Count > 0;
            IsVisibleNotTask = solicitudes.Count == 0;
            // The alert is awaited, so IsBusy stays true until it is dismissed and is cleared only
            // after the list and panels are set.
            IsBusy = false;
        }

        /// <summary>The detail page subscribes when it is created, so it opens before the message goes.</summary>
        async Task VerDetalle(TicketTecnicosModel ticket)
        {
            await navigationService.NavigateOnPage("DetalleSolicitudCliente");
            MessagingCenter.Send(ticket, "DetalleSolicitudMessaging");
            // Clearing the selection re-enters the setter with null, which raises PropertyChanged
            // but starts no navigation.
            SelectCliente = null;
        }
        #endregion
    }
}
