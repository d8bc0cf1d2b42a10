/*
 * Lists the failure causes that the shared CrearSolicitudViewModel holds for the selected asset,
 * filters them by text and returns the chosen one to the previous page. GetCatalogo copies
 * ListaCatalogoByActivo into the bound Causas and keeps the same list as the search source.
 * SearchCatalogo rebuilds Causas from that source on each filter change. Setting CausasSelect
 * publishes the item through MessagingCenter and navigates back. No network call is made, so the
 * catalog must already be in CrearSolicitudViewModel when the page opens.
 */
namespace FieldServiceMobile.ViewModels
{
    using Models;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class CausasViewModel : INotifyPropertyChanged
    {
        #region Atributos

        private ApiService apiService;

        private DialogService dialogService;

        private NavigationService navigationService;

        private ObservableCollection<CatalogoDeFalla> _Causas;

        private CatalogoDeFalla _CausasSelect;

        private string _FilterCausa;

        private bool _isBusy;

        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SearchListCommand
        {
            get
            {
                return new Command(async () => await SearchCatalogo());
            }
        }

        public ICommand RefreshListCommand
        {
            // Refresh rereads the shared catalog only; it makes no API request.
            get { return new Command(async () => await GetCatalogo()); }
        }

        public string FilterCausa
        {
            get
            {
                return this._FilterCausa;
            }

            set
            {
                // Only a changed value starts a search, queued on the main thread; the field is
                // already updated, so the search sees the new text.
                if (this._FilterCausa != value)
                {
                    this._FilterCausa = value;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SearchCatalogo();
                    });

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(FilterCausa)));
                    }
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            set
            {
                if (this._isBusy != value)
                {
                    this._isBusy = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(IsBusy)));
                    }
                }
            }
        }

        public CatalogoDeFalla CausasSelect
        {
            get
            {
                return this._CausasSelect;
            }

            set
            {
                // Compared by reference, so reselecting the same item does nothing, and a null
                // selection is ignored by CausaSeleccion.
                if (this._CausasSelect != value)
                {
                    this._CausasSelect = value;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.CausaSeleccion(_CausasSelect);
                    });

                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(CausasSelect)));
                    }
                }
            }
        }

        public ObservableCollection<CatalogoDeFalla> Causas
        {
            get
            {
                return this._Causas;
            }

            set
            {
                if (this._Causas != value)
                {
                    this._Causas = value;
                    if (this.PropertyChanged != null)
                    {
                        this.PropertyChanged(
                            this,
                            new PropertyChangedEventArgs(nameof(Causas)));
                    }
                }
            }
        }

        /// <summary>
        /// Full catalog the text filter works from.
        /// </summary>
        List<CatalogoDeFalla> ListFilterCatalogo = new List<CatalogoDeFalla>();

        #endregion

        #region Constructores

        public CausasViewModel()
        {
            apiService = new ApiService();
            dialogService = new DialogService();
            navigationService = new NavigationService();

            // GetCatalogo awaits nothing on success, so the catalog is read before this returns;
            // an error alert is awaited without holding the constructor.
            GetCatalogo();
        }

        #endregion

        #region Metodos

        private async Task GetCatalogo()
        {
            try
            {
                IsBusy = true;

                CrearSolicitudViewModel solicitudVM = CrearSolicitudViewModel.GetInstance();
                List<CatalogoDeFalla> catalogoDeFallas = solicitudVM.ListaCatalogoByActivo;

                // Assigned by reference, not copied, so later changes to ListaCatalogoByActivo in
                // the shared view model show up in the next search.
                ListFilterCatalogo = catalogoDeFallas;

                // ObservableCollection copies the items; a null catalog makes its constructor
                // throw ArgumentNullException, which ends in the error alert.
                Causas = new ObservableCollection<CatalogoDeFalla>(catalogoDeFallas);

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
       
        /// <summary>
        /// A null catalogo does nothing; otherwise the message is queued on the main thread and
        /// then the page is popped.
        /// </summary>
        private async Task CausaSeleccion(CatalogoDeFalla catalogo)
        {
            try
            {
                if (catalogo != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {                        
                        // The entry itself is the sender, so a subscriber must register for
                        // CatalogoDeFalla with this message name.
                        MessagingCenter.Send(catalogo, "CatalogoModelMessaging");
                    });

                    await this.navigationService.PreviousPage();                    
                }
            }
            catch (Exception ex)
            {
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

        private async Task SearchCatalogo()
        {
            try
            {   
                IsBusy = true;
                // A null or empty filter shows the whole catalog again.
                if (string.IsNullOrEmpty(this.FilterCausa))
                {
                    Causas = new ObservableCollection<CatalogoDeFalla>(this.ListFilterCatalogo);
                }
                else
                {
                    // Both texts are lowered before Contains, e.g. "motor" matches "Falla de
                    // Motor"; the result replaces Causas with a new collection.
                    Causas = new ObservableCollection<CatalogoDeFalla>(this.ListFilterCatalogo.Where(x => x.Descripcion.ToLower().Contains(this.FilterCausa.ToLower())));
                }
                IsBusy = false;
            }           
            catch (Exception)
            {
                
            }
        }

        #endregion
      
    }
}
