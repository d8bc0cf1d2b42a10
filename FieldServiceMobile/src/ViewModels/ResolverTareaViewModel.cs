/*
 * Drives the page where a technician closes a ticket. The constructor copies the ticket's fields
 * for display, fills the hose, spare-part and symptom lists from its arguments, and starts loading
 * causes from the API. TakePhoto keeps each photo's bytes by slot name. CloseTask builds one
 * TicketSolucionModel from the form. It sends the model when the FieldService host is reachable,
 * or saves it with its children in the local database when it is not. Either way, the ticket is
 * stored as closed and the pending list refreshes before the page goes back.
 */
using FieldServiceMobile.Helpers;
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// Resolves a ticket: the solution, one symptom and one cause, the spare parts used and up to
    /// three photos become the TicketSolucionModel that TicketSolutionOffLine uploads. Online it is
    /// sent at once; offline it is stored with its children for that upload.
    /// </summary>
    public class ResolverTareaViewModel : INotifyPropertyChanged
    {
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Services
        ApiService apiService = new ApiService();
        DataService dataService = new DataService();
        DialogService dialogService = new DialogService();
        NavigationService navigationService = new NavigationService();
        #endregion

        #region Attributes
        TareaPendiente tarea;
        ObservableCollection<CatalogoDeFalla> _causas;
        string _optionsPhoto;
        bool _isVisiblePhotos;
        ImageSource _imageSourceOne;
        ImageSource _imageSourceTwo;
        ImageSource _imageSourceThree;
        /// <summary>The photos taken, by the name the page gives them (Foto1, Foto2, Foto3).</summary>
        Dictionary<string, byte[]> fotos = new Dictionary<string, byte[]>();
        #endregion

        #region Constructor
        public ResolverTareaViewModel(TareaPendiente tareaPendiente, List<CatalogoDeFalla> sintomas, List<MangueraViewModel> ManguerasAfectadas, List<RepuestoTransaccionViewModel> responseApiRepuestos)
        {
            tarea = tareaPendiente;
            // CodigoTicket is turned into text. tarea must not be null, since every field below
            // reads from it.
            TicketSolicitud = tarea.CodigoTicket.ToString();
            TicketSolicitante = tarea.TicketUsuarioCreador;
            TicketCorreoSolicitante = tarea.TicketCorreoUsuarioCreador;
            TicketClasificacion = tarea.TicketClasificacion;
            Start = tarea.startConvert.ToString();
            End = tarea.endConvert.ToString();
            IdPrioridad = tarea.IdPrioridad;
            // Asset and site may be missing, and their names then stay null instead of throwing.
            ActivoLicencia = tarea.ActivoLicencia?.NombreActivoLicencia;
            Categoria = tarea.ActivoLicencia?.Categoria;
            Sede = tarea.Sede?.NombreSede;
            TicketDescripcion = tarea.TicketDescripcion;
            FechaInicio = tarea.FechaInicio?.ToString();
            Manguera = new ObservableCollection<MangueraViewModel>(ManguerasAfectadas);
            IsVisibleManguera = ManguerasAfectadas.Count > 0;
            // 80 per row, so 3 hoses give 240. Count below uses the same rule for spare parts.
            CountMangueras = ManguerasAfectadas.Count * 80;
            Repuestos = new ObservableCollection<RepuestoTransaccionViewModel>(responseApiRepuestos);
            IsVisibleRepuetos = responseApiRepuestos.Count > 0;
            Count = responseApiRepuestos.Count * 80;
            Sintomas = new ObservableCollection<CatalogoDeFalla>(sintomas);
            IsEnablePhoto = true;
            // Causes load after the constructor returns, so Causas is null until that call
            // finishes.
            Device.BeginInvokeOnMainThread(async () => await LoadCausas());
        }
        #endregion

        #region Property
        public string TicketSolicitud { get; set; }
        public string TicketSolicitante { get; set; }
        public string TicketCorreoSolicitante { get; set; }
        public string TicketClasificacion { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string IdPrioridad { get; set; }
        public string ActivoLicencia { get; set; }
        public string Categoria { get; set; }
        public string Sede { get; set; }
        public string TicketDescripcion { get; set; }
        public string FechaInicio { get; set; }
        public string Solucion { get; set; }
        public ObservableCollection<MangueraViewModel> Manguera { get; set; }
        public bool IsVisibleManguera { get; set; }
        public int CountMangueras { get; set; }
        public ObservableCollection<RepuestoTransaccionViewModel> Repuestos { get; set; }
        public bool IsVisibleRepuetos { get; set; }
        public int Count { get; set; }
        public ObservableCollection<CatalogoDeFalla> Sintomas { get; set; }
        public CatalogoDeFalla SintomasSelect { get; set; }
        public CatalogoDeFalla CausasSelect { get; set; }
        public bool IsEnablePhoto { get; set; }
        public ObservableCollection<CatalogoDeFalla> Causas
        {
            get { return _causas; }
            set { _causas = value; OnPropertyChanged(nameof(Causas)); }
        }
        /// <summary>"Tomar fotos" uses the camera, "Subir fotos" the gallery.</summary>
        public string OptionsPhoto
        {
            get { return _optionsPhoto; }
            // Any choice shows the photo slots, and only a null choice hides them.
            set { _optionsPhoto = value; OnPropertyChanged(nameof(OptionsPhoto)); IsVisiblePhotos = value != null; }
        }
        public bool IsVisiblePhotos
        {
            get { return _isVisiblePhotos; }
            set { _isVisiblePhotos = value; OnPropertyChanged(nameof(IsVisiblePhotos)); }
        }
        public ImageSource ImageSourceOne
        {
            get { return _imageSourceOne; }
            set { _imageSourceOne = value; OnPropertyChanged(nameof(ImageSourceOne)); }
        }
        public ImageSource ImageSourceTwo
        {
            get { return _imageSourceTwo; }
            set { _imageSourceTwo = value; OnPropertyChanged(nameof(ImageSourceTwo)); }
        }
        public ImageSource ImageSourceThree
        {
            get { return _imageSourceThree; }
            set { _imageSourceThree = value; OnPropertyChanged(nameof(ImageSourceThree)); }
        }
        #endregion

        #region Command
        public ICommand TakePhotoCommand
        {
            // The command parameter is the slot name: Foto1, Foto2 or Foto3.
            get { return new Command<string>(async (foto) => await TakePhoto(foto)); }
        }
        public ICommand CloseTaskCommand
        {
            get { return new Command(async () => await CloseTask()); }
        }
        #endregion

        #region Method
        void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>The causes of the asset's category, from the API.</summary>
        async Task LoadCausas()
        {
            var response = await apiService.GetList<CatalogoDeFalla>(Constants.UrlFieldService, "/api/v1/Ticket/GetCausas/" + tarea.Id, "Bearer", App.Token);
            // A failed call leaves an empty list, so no causes can be picked.
            Causas = new ObservableCollection<CatalogoDeFalla>(response.IsSuccess ? (List<CatalogoDeFalla>)response.Result : new List<CatalogoDeFalla>());
        }

        async Task TakePhoto(string foto)
        {
            // Nothing opens until the user has picked camera or gallery.
            if (OptionsPhoto == null)
            {
                await dialogService.ShowAlertAsync("Seleccione una opción de evidencias", "Alerta", "Ok");
                return;
            }
            // Any option other than "Tomar fotos" picks from the gallery. Only the camera uses the
            // slot name for the saved file.
            MediaFile file = OptionsPhoto == "Tomar fotos"
                ? await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "FieldService", Name = foto + ".jpg" })
                : await CrossMedia.Current.PickPhotoAsync();
            // A cancelled capture or pick returns null and leaves the slot as it was.
            if (file == null)
            {
                return;
            }
            using (var stream = file.GetStream())
            {
                // Taking the same slot again replaces its bytes, so each slot name holds at most
                // one photo.
                fotos[foto] = FilesHelper.ReadFully(stream);
            }
            var bytes = fotos[foto];
            // The factory can run more than once, so each run wraps the kept bytes in a new
            // MemoryStream instead of the camera stream, which is disposed above.
            var source = ImageSource.FromStream(() => new MemoryStream(bytes));
            // Any name other than Foto1 or Foto2 fills the third image.
            if (foto == "Foto1") ImageSourceOne = source;
            else if (foto == "Foto2") ImageSourceTwo = source;
            else ImageSourceThree = source;
        }

        async Task CloseTask()
        {
            // Only the solution text is required. Symptom, cause, photos and spare parts may all
            // be empty.
            if (string.IsNullOrEmpty(Solucion))
            {
                await dialogService.ShowAlertAsync("Digite la solución", "Alerta", "Ok");
                return;
            }
            // Each photo goes both as raw bytes and as Base64 of the same bytes. Cause and symptom
            // become lists of at most one item holding only the description. Only checked spare
            // parts are listed, each with BuenEstado true.
            var solucion = new TicketSolucionModel
            {
                Id = tarea.Id,
                UsuarioCierreId = App.UserIdSSO,
                DescripcionSolucion = Solucion,
                Soportes = fotos.Select(f => new ImagenModel { Nombre = f.Key, Formato = "jpg", FileBson = f.Value, Base64 = Convert.ToBase64String(f.Value) }).ToList(),
                Causas = CausasSelect == null ? new List<CatalogoDeFalla>() : new List<CatalogoDeFalla> { new CatalogoDeFalla { Descripcion = CausasSelect.Descripcion } },
                sintomas = SintomasSelect == null ? new List<CatalogoDeFalla>() : new List<CatalogoDeFalla> { new CatalogoDeFalla { Descripcion = SintomasSelect.Descripcion } },
                RepuestosUtilizados = Repuestos.Where(r => r.isCheked).Select(r => new InventarioViewModel { Cantidad = r.Cantidad, Repuesto = r, BuenEstado = true }).ToList(),
            };
            // The model is built before this check, so the online and offline paths store the same
            // data.
            var conexion = await apiService.CheckConnection();
            if (conexion.IsSuccess)
            {
                var response = await apiService.Put(Constants.UrlFieldService, "/api/v1/Ticket/ResolverTicketMobile/" + tarea.Id, "Bearer", App.Token, solucion);
                // A call that succeeds but answers false still counts as a failure. The ticket
                // then stays open and the page stays.
                if (!response.IsSuccess || !Convert.ToBoolean(response.Result))
                {
                    await dialogService.ShowAlertAsync(response.IsSuccess ? "La solicitud no fue resuelta" : response.Message, "Error", "Ok");
                    return;
                }
            }
            else
            {
                GuardarSolucionDB(solucion);
                // Marks the ticket as resolved locally while it waits for upload.
                tarea.EstadoResolver = true;
            }
            // Both paths end here, so the ticket is saved as closed locally whether it was sent or
            // stored.
            tarea.Estado = Constants.Cerrado;
            dataService.Update(tarea);
            // Reloads the shared pending-list view model so its list reflects the new state.
            TareaPendienteViewModel.GetInstance().RefreshListCommand.Execute(null);
            await dialogService.ShowSuccessAlert("Solicitud Resuelta");
            await navigationService.PreviousPage();
        }

        /// <summary>The solution and its children, linked as TicketSolutionOffLine reads them.</summary>
        void GuardarSolucionDB(TicketSolucionModel solucion)
        {
            // The solution row is inserted only once per ticket id. A second offline close adds
            // its children again under the same solution.
            if (dataService.FindWithChildren<TicketSolucionModel>(solucion.Id, false) == null)
            {
                dataService.Insert(solucion);
            }
            // Photos, causes and symptoms are inserted as separate rows. The parent's links to
            // them are written by UpdateWithChildren at the end.
            foreach (var hijo in solucion.Soportes.Cast<object>().Concat(solucion.Causas).Concat(solucion.sintomas))
            {
                dataService.Insert(hijo);
            }
            foreach (var inventario in solucion.RepuestosUtilizados)
            {
                dataService.Insert(inventario);
                // Repuesto is the same object as the item in Repuestos, so this also clears the id
                // in the screen's list. It is cleared so the stored row does not keep the id the
                // part came with.
                inventario.Repuesto.IdRepuestos = 0;
                dataService.Insert(inventario.Repuesto);
                // Links the inventory row to the spare-part row just inserted.
                dataService.UpdateWithChildren(inventario);
            }
            // Runs after every child insert, so each child already has its row when the links are
            // written.
            dataService.UpdateWithChildren(solucion);
        }
        #endregion
    }
}
