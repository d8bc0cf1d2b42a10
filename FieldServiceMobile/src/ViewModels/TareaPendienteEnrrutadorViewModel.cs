/*
 * Loads the tickets routed to the signed-in user from the field-service API and exposes them, with
 * busy and visibility flags, to a list page. The constructor and RefreshListCommand run the same
 * LoadTickets. Every property setter raises PropertyChanged so the bound page follows. The tickets
 * are only shown: this class offers no selection and keeps no local copy.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The tickets routed to the signed-in router (TicketModel.IdEnrrutador), read from the API;
    /// the empty panel shows when there are none.
    /// </summary>
    public class TareaPendienteEnrrutadorViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Services
        ApiService apiService = new ApiService();
        DialogService dialogService = new DialogService();
        #endregion

        #region Attributes
        ObservableCollection<TicketModel> _items;
        bool _isBusy;
        bool _IsVisibleNotTask;
        bool _IsVisibleList;
        #endregion

        #region Constructor
        public TareaPendienteEnrrutadorViewModel()
        {
            // Loading is queued on the main thread, so the constructor returns before the tickets
            // arrive, and Items stays null until then.
            Device.BeginInvokeOnMainThread(async () => await LoadTickets());
        }
        #endregion

        #region Property
        public ObservableCollection<TicketModel> Items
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
        public bool IsVisibleList
        {
            get { return _IsVisibleList; }
            set { _IsVisibleList = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleList))); }
        }
        #endregion

        #region Command
        public ICommand RefreshListCommand
        {
            get { return new Command(async () => await LoadTickets()); }
        }
        #endregion

        #region Method
        async Task LoadTickets()
        {
            IsBusy = true;
            var tickets = new List<TicketModel>();
            // The path ends with App.UserIdSSO. Because no connection check comes first, any
            // unsuccessful response takes the alert branch.
            var response = await apiService.GetList<TicketModel>(Constants.UrlFieldService, "/api/v1/Ticket/GetByEnrrutador/" + App.UserIdSSO, "Bearer", App.Token);
            if (response.IsSuccess)
            {
                tickets = (List<TicketModel>)response.Result;
            }
            else
            {
                // The alert is awaited, so IsBusy stays true and the previous Items stay bound
                // until it is dismissed.
                await dialogService.ShowAlertAsync(response.Message, "Error", "Ok");
            }
            Items = new ObservableCollection<TicketModel>(tickets);
            // With 0 tickets only the empty panel shows, and with any tickets only the list shows.
            IsVisibleList = tickets.Count > 0;
            IsVisibleNotTask = tickets.Count == 0;
            IsBusy = false;
        }
        #endregion
    }
}
