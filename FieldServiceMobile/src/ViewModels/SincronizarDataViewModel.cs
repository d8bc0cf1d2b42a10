/*
 * A bindable view model that offers its page only the PropertyChanged event of
 * INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class SincronizarDataViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
