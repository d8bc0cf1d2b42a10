using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class SedeViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
