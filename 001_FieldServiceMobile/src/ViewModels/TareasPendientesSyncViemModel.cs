using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class TareasPendientesSyncViemModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
