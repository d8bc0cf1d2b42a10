using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class TareaPendienteAfterViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
