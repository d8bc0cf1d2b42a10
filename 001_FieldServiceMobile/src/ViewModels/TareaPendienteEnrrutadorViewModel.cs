using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class TareaPendienteEnrrutadorViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
