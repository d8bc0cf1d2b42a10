/*
 * Builds the three entries of the pending-tickets submenu from the counters App holds, and
 * rebuilds them whenever RefreshListCommand runs. Each rebuild replaces Items as a whole and
 * clears the busy and spinner flags. It then tells the page to stop its spinner through
 * MessagingCenter.
 */
using FieldServiceMobile.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The technician's ticket lists: the open ones, the upcoming ones and those waiting for
    /// upload, with the counters App holds. Each Id is a NavigationService.NavigateOnPage key.
    /// </summary>
    public class MenuPendienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Attributes
        ObservableCollection<MenuModel> _items;
        bool _isBusy;
        /// <summary>
        /// Starts true so the spinner shows until the first LoadMenu, which already runs in the
        /// constructor.
        /// </summary>
        bool _IsVisibleSpenear = true;
        #endregion

        #region Constructor
        public MenuPendienteViewModel()
        {
            LoadMenu();
        }
        #endregion

        #region Property
        public ObservableCollection<MenuModel> Items
        {
            get { return _items; }
            set { _items = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items))); }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy))); }
        }
        public bool IsVisibleSpenear
        {
            get { return _IsVisibleSpenear; }
            set { _IsVisibleSpenear = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleSpenear))); }
        }
        #endregion

        #region Command
        public ICommand RefreshListCommand
        {
            // Each read gives a new Command, and every one is bound to the same LoadMenu.
            get { return new Command(LoadMenu); }
        }
        #endregion

        #region Method
        void LoadMenu()
        {
            var color = (Color)Application.Current.Resources["ColorDRARIRA"];
            // A null list counts as zero, so the menu still builds before any tickets are loaded.
            int pendientes = App.CantidadRegistrosPendientes?.Count ?? 0;
            int sincronizar = App.CantidadRegistrosPendientesSincronizar;
            // Only the first and third entries carry a counter, and IsVisible is true only for a
            // counter above zero. For example, 0 assigned tickets give Contador 0 and IsVisible
            // false. The middle entry keeps MenuModel's own defaults for both.
            Items = new ObservableCollection<MenuModel>
            {
                new MenuModel { Id = "TareasPendientes", Text = "Solicitudes Asignadas", Icon = "task.png", ColorBg = color, Contador = pendientes, IsVisible = pendientes > 0 },
                new MenuModel { Id = "TareaPendienteSiguiente", Text = "Solicitudes Siguientes", Icon = "clipboard.png", ColorBg = color },
                new MenuModel { Id = "TareaPendienteSync", Text = "Solicitudes por Sincronizar", Icon = "sync.png", ColorBg = color, Contador = sincronizar, IsVisible = sincronizar > 0 },
            };
            // Cleared on every load, including the first one from the constructor.
            IsBusy = false;
            IsVisibleSpenear = false;
            // The page subscribes after it creates this view model, so the message goes afterwards.
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<string>("", "SendStopSpinner"));
        }
        #endregion
    }
}
