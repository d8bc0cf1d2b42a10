/*
 * Builds the survey list from JSON text embedded in the class rather than from a request, and
 * exposes it as a bindable ObservableCollection. The constructor creates the services, sets the
 * JSON text and then blocks until LoadEncuestaAsync has parsed it, so Encuesta is already filled
 * when construction ends.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace FieldServiceMobile.ViewModels
{
    public class EncuestaViewModel : INotifyPropertyChanged
    {
        #region Atributos

        ApiService apiService;
        NavigationService navigationService;
        DialogService dialogService;
        ObservableCollection<EncuestaModel> _encuesta;
        string jsonEncuesta;
        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Propiedades

        /// <summary>
        /// Replacing the whole collection raises Encuesta. Adding to or removing from the existing
        /// collection is reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<EncuestaModel> Encuesta
        {
            set
            {
                if (_encuesta != value)
                {
                    _encuesta = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Encuesta)));
                }
            }
            get { return _encuesta; }
        }

        List<EncuestaModel> ListEncuesta = new List<EncuestaModel>();
        #endregion

        #region Constructor

        public EncuestaViewModel()
        {
            apiService = new ApiService();
            navigationService = new NavigationService();
            dialogService = new DialogService();

            // A verbatim string that holds a JSON array of two objects with single-quoted names
            // and strings, which Json.NET accepts. Keys that match no member of EncuestaModel are
            // skipped under Json.NET's default settings.
            jsonEncuesta = @"
            [
                {
                    'EstaActivo':false,
                    'Id':'5a0368b64922cf281034ef84',
                    'PreguntaDescripcion': 'Se siente satisfecho con la atención?',
                    'SioNo':false,
                    'porqueDescripcion':null
                },
                {
                    'EstaActivo':false,
                    'Id':'5a0368b64922cf281034ef86',
                    'PreguntaDescripcion': 'Como le pareció la solución dada por parte del tecnico',
                    'SioNo':false,
                    'porqueDescripcion':null
                }
            ]";
            // Runs the load on a thread-pool thread and waits for it, so the constructor does not
            // return until Encuesta is set or the error alert has been awaited.
            Task.Run(async () => await LoadEncuestaAsync()).Wait();    

        }

        async Task LoadEncuestaAsync()
        {
            try
            {

                // Each object in the array becomes one EncuestaModel, so the parsed text yields a
                // list of two entries.
                var encuestaList = JsonConvert.DeserializeObject<List<EncuestaModel>>(jsonEncuesta);
                Encuesta = new ObservableCollection<EncuestaModel>(encuestaList);
               
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // A parse failure leaves Encuesta at its previous value, which is null when this
                // runs from the constructor.
                await dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }

       
        #endregion
    }
}
