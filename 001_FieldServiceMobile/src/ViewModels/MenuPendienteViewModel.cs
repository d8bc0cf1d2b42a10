using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class MenuPendienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
