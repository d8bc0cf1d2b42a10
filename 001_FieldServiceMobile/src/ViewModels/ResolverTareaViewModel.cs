using FieldServiceMobile.Models;
using System.Collections.Generic;
using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class ResolverTareaViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public ResolverTareaViewModel(TareaPendiente tareaPendiente, List<CatalogoDeFalla> sintomas, List<MangueraViewModel> ManguerasAfectadas, List<RepuestoTransaccionViewModel> responseApiRepuestos)
        {
        }
        #endregion
    }
}
