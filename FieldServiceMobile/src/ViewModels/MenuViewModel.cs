/*
 * Builds the main menu from the signed-in user's roles each time it loads. Each role group adds
 * its entries in a fixed order, and the two administrator roles see every entry. Items is replaced
 * as a whole on each refresh.
 */
using FieldServiceMobile.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// One menu entry per page that serves the signed-in user's roles; each Id is the
    /// NavigationService.NavigateOnPage key that MenuPage opens.
    /// </summary>
    public class MenuViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Attributes
        ObservableCollection<MenuModel> _items;
        #endregion

        #region Constructor
        public MenuViewModel()
        {
            LoadMenu();
        }
        #endregion

        #region Property
        public ObservableCollection<MenuModel> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items)));
            }
        }
        #endregion

        #region Command
        public ICommand RefreshListCommand
        {
            // Each read gives a new Command on LoadMenu, so a refresh recomputes both roles and
            // counters.
            get { return new Command(LoadMenu); }
        }
        #endregion

        #region Method
        void LoadMenu()
        {
            // With no roles loaded the name list is empty, and the menu comes out with no entries.
            var roles = (App.RolesUser ?? new List<GetRoleModel>()).Select(r => r.RoleName).ToList();
            // Either administrator role counts. Such a user gets all four entries, in the order
            // below.
            bool administrador = roles.Contains(Constants.RolAdministrador) || roles.Contains(Constants.RolAdminEmpresa);
            var color = (Color)Application.Current.Resources["ColorDRARIRA"];
            var menu = new List<MenuModel>();
            if (administrador || roles.Contains(Constants.RolTecnico))
            {
                // The technician's entry counts the tickets in progress and those waiting to sync.
                int contador = (App.CantidadRegistrosPendientes?.Count ?? 0) + App.CantidadRegistrosPendientesSincronizar;
                // Worked example: 2 tickets in progress and 1 waiting to sync give Contador 3 and
                // IsVisible true. With both at 0, IsVisible is false.
                menu.Add(new MenuModel { Id = "TipoTareaPendiente", Text = "Solicitudes Pendientes", Icon = "task.png", ColorBg = color, Contador = contador, IsVisible = contador > 0 });
            }
            // A user whose only role is client gets just these two request entries, with no
            // counters.
            if (administrador || roles.Contains(Constants.RolCliente))
            {
                menu.Add(new MenuModel { Id = "TipoSolicitud", Text = "Crear Solicitud", Icon = "clipboard.png", ColorBg = color });
                menu.Add(new MenuModel { Id = "TareasPendientesByCliente", Text = "Solicitudes Cliente", Icon = "search.png", ColorBg = color });
            }
            if (administrador || roles.Contains(Constants.RolEnrrutador))
            {
                menu.Add(new MenuModel { Id = "TareasPendientesByEnrrutador", Text = "Solicitudes por Zona", Icon = "go1.png", ColorBg = color });
            }
            // A fresh collection on each load, so entries never repeat across refreshes.
            Items = new ObservableCollection<MenuModel>(menu);
        }
        #endregion
    }
}
