/*
 * Holds an API service and a dialog service and exposes a bindable list of Tecnico entries.
 * Replacing that list raises PropertyChanged.
 */
using System.ComponentModel;
using FieldServiceMobile.Services;
using FieldServiceMobile.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FieldServiceMobile.ViewModels
{
    public class ListaTecnicoViewModel : INotifyPropertyChanged
    {
        #region Atributos
        ApiService apiService;
        DialogService dialogService;

        ObservableCollection<Tecnico> _items;
        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor
        public ListaTecnicoViewModel()
        {
            apiService = new ApiService();
            dialogService = new DialogService();
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// The setter notifies only when a different collection is assigned. Items added to or
        /// removed from the current collection are reported by ObservableCollection's own change
        /// events instead.
        /// </summary>
        public ObservableCollection<Tecnico> Items
        {
            set
            {
                if (_items != value)
                {
                    _items = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items)));
                }
            }
            get { return _items; }
        }

        #endregion

        #region Metodos
        public async Task GetListTechnical()
        {

        }
        #endregion



    }
}
