using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class TareaPendienteClienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
