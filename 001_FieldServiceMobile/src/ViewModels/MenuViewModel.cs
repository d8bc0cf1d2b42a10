using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class MenuViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
