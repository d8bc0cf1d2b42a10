using FieldServiceMobile.Models;
using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class TareaPendienteViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public TareaPendienteViewModel()
        {
            instance = this;
        }
        #endregion

        #region Method
        static TareaPendienteViewModel instance;
        public static TareaPendienteViewModel GetInstance()
        {
            if (instance == null)
            {
                return new TareaPendienteViewModel();
            }
            return instance;
        }

        public void RefreshItemsImpediment(TareaPendiente tareaPendiente)
        {
        }
        #endregion
    }
}
