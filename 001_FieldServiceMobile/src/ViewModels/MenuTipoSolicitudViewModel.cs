using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class MenuTipoSolicitudViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
