using FieldServiceMobile.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// The request types that CrearSolicitudViewModel tells apart; the chosen Text is the type
    /// the form receives and Id the page it opens.
    /// </summary>
    public class MenuTipoSolicitudViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public MenuTipoSolicitudViewModel()
        {
            var color = (Color)Application.Current.Resources["ColorDRARIRA"];
            Items = new ObservableCollection<MenuModel>
            {
                new MenuModel { Id = "CrearSolicitud", Text = Constants.TipoAveria, Icon = "clipboard.png", ColorBg = color },
                new MenuModel { Id = "CrearSolicitud", Text = Constants.TipoSolicitud, Icon = "clipboard.png", ColorBg = color },
            };
        }
        #endregion

        #region Property
        public ObservableCollection<MenuModel> Items { get; }
        #endregion
    }
}
