/*
 * A Xamarin.Forms view model that walks the user through a survey one question at a time, then
 * submits it and changes the related ticket's state. The constructor takes the survey and ticket
 * from DetalleEncuestaViewModel's shared instance and shows the first question. NextAnswer stores
 * the chosen 1–5 rating, the toggle and the reason into the current slot of ListaEncuesta. It then
 * advances CountLista and shows either the next question or the image with the Finish button.
 * FinishAnswer PUTs the whole survey and then the ticket state, so it needs NextAnswer to have run
 * for every question first.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace FieldServiceMobile.ViewModels
{
    /// <summary>
    /// Every bindable setter compares against the stored value first and raises PropertyChanged
    /// only on a real change, so assigning the same value does nothing, side effects included.
    /// </summary>
    public class PreguntasEncuestaViewModel : INotifyPropertyChanged
    {
        #region Services
        private ApiService apiService;
        private DialogService dialogService;
        private NavigationService navigationService;
        #endregion
        #region Atributos
        ObservableCollection<PreguntasModel> _preguntas;
        string _preguntaDescripcion;
        string _descripcionPorque;
        bool _isVisibleFinish;
        bool _isVisibleNext;
        bool _isToggled;
        bool _isVisiblePorque;
        bool _isVisibleImgEncuesta;
        bool _isVisiblePreguntas;
        /// <summary>
        /// Backing fields for the five rating options; the Value setters keep at most one of them
        /// true, while all five may be false if the user clears the selected one.
        /// </summary>
        bool _value1;
        bool _value2;
        bool _value3;
        bool _value4;
        bool _value5;
        #endregion
        #region Eventos
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Commands
        /// <summary>
        /// Each read builds a fresh Command around NextAnswer; NextAnswer catches its own
        /// exceptions, so nothing escapes the async lambda.
        /// </summary>
        public ICommand NextAnswerCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NextAnswer();
                });
            }
        }
        /// <summary>
        /// Same pattern as NextAnswerCommand, wrapping FinishAnswer.
        /// </summary>
        public ICommand FinishAnswerCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await FinishAnswer();
                });
            }
        }
        #endregion
        #region Propiedades
        public EncuestaModel ModelEncuesta { get; set; }
        public TicketTecnicosModel ModelTecnico { get; set; }
        /// <summary>
        /// Set once in the constructor to the number of questions; NextAnswer compares CountLista
        /// against it to detect the end of the survey.
        /// </summary>
        public int SizeListaPreguntas { get; set; }
        /// <summary>
        /// Index of the question being shown, from 0 up to SizeListaPreguntas, where that upper
        /// value means every question has been answered.
        /// </summary>
        public int CountLista { get; set; }
        public string PreguntaDescripcion
        {
            get { return _preguntaDescripcion; }
            set
            {
                if (_preguntaDescripcion != value)
                {
                    _preguntaDescripcion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreguntaDescripcion)));
                }
            }
        }
        public string DescripcionPorque
        {
            get { return _descripcionPorque; }
            set
            {
                if (_descripcionPorque != value)
                {
                    _descripcionPorque = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DescripcionPorque)));
                }
            }
        }
        public bool IsVisibleFinish
        {
            get { return _isVisibleFinish; }
            set
            {
                if (_isVisibleFinish != value)
                {
                    _isVisibleFinish = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleFinish)));
                }
            }
        }
        public bool IsVisiblePreguntas
        {
            get { return _isVisiblePreguntas; }
            set
            {
                if (_isVisiblePreguntas != value)
                {
                    _isVisiblePreguntas = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisiblePreguntas)));
                }
            }
        }
        public bool IsVisiblePorque
        {
            get { return _isVisiblePorque; }
            set
            {
                if (_isVisiblePorque != value)
                {
                    _isVisiblePorque = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisiblePorque)));
                }
            }
        }
        public bool IsVisibleImgEncuesta
        {
            get { return _isVisibleImgEncuesta; }
            set
            {
                if (_isVisibleImgEncuesta != value)
                {
                    _isVisibleImgEncuesta = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleImgEncuesta)));
                }
            }
        }
        /// <summary>
        /// The reason field is shown only while the toggle is off; IsVisiblePorque changes and
        /// notifies before IsToggled's own notification fires.
        /// </summary>
        public bool IsToggled
        {
            get { return _isToggled; }
            set
            {
                if (_isToggled != value)
                {
                    _isToggled = value;
                    IsVisiblePorque = !_isToggled;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsToggled)));
                }
            }
        }
        #region Evaluacion Encuesta
        /// <summary>
        /// Setting Value1 true clears the other four through their setters, each of which notifies.
        /// Those setters only reach back here when set to true, so the clearing never recurses.
        /// Setting Value1 false clears nothing else.
        /// </summary>
        public bool Value1
        {
            get { return _value1; }
            set
            {
                if (_value1 != value)
                {
                    _value1 = value;
                    if (_value1 == true)
                    {
                        Value2 = false;
                        Value3 = false;
                        Value4 = false;
                        Value5 = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value1)));
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as Value1: turning this one on turns the other four off.
        /// </summary>
        public bool Value2
        {
            get { return _value2; }
            set
            {
                if (_value2 != value)
                {
                    _value2 = value;
                    if (_value2 == true)
                    {
                        Value1 = false;
                        Value3 = false;
                        Value4 = false;
                        Value5 = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value2)));
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as Value1, keeping Value3.
        /// </summary>
        public bool Value3
        {
            get { return _value3; }
            set
            {
                if (_value3 != value)
                {
                    _value3 = value;
                    if (_value3 == true)
                    {
                        Value1 = false;
                        Value2 = false;
                        Value4 = false;
                        Value5 = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value3)));
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as Value1, keeping Value4.
        /// </summary>
        public bool Value4
        {
            get { return _value4; }
            set
            {
                if (_value4 != value)
                {
                    _value4 = value;
                    if (_value4 == true)
                    {
                        Value1 = false;
                        Value2 = false;
                        Value3 = false;
                        Value5 = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value4)));
                }
            }
        }
        /// <summary>
        /// Same radio-group rule as Value1, keeping Value5.
        /// </summary>
        public bool Value5
        {
            get { return _value5; }
            set
            {
                if (_value5 != value)
                {
                    _value5 = value;
                    if (_value5 == true)
                    {
                        Value1 = false;
                        Value2 = false;
                        Value3 = false;
                        Value4 = false;
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value5)));
                }
            }
        }
        #endregion
        public bool IsVisibleNext
        {
            get { return _isVisibleNext; }
            set
            {
                if (_isVisibleNext != value)
                {
                    _isVisibleNext = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleNext)));
                }
            }
        }
        /// <summary>
        /// Filled from the survey's Preguntas in the constructor; NextAnswer overwrites its slots
        /// one by one and FinishAnswer sends the whole list.
        /// </summary>
        public List<PreguntasModel> ListaEncuesta { get; set; }
        public ObservableCollection<PreguntasModel> Preguntas
        {
            get { return _preguntas; }
            set
            {
                if (_preguntas != value)
                {
                    _preguntas = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Preguntas)));
                }
            }
        }
        #endregion
        /// <summary>
        /// Needs DetalleEncuestaViewModel's instance to already hold a survey with at least one
        /// question. If it does not, the exception is caught and only logged, and the view model is
        /// left partly set up.
        /// </summary>
        public PreguntasEncuestaViewModel()
        {
            try
            {
                #region Instances
                apiService = new ApiService();
                navigationService = new NavigationService();
                dialogService = new DialogService();
                #endregion
                DetalleEncuestaViewModel instance = DetalleEncuestaViewModel.GetInstance();

                this.ModelEncuesta = instance.ModelEncuesta;
                this.ModelTecnico = instance.ModelTecnico;

                this.ListaEncuesta = instance.ModelEncuesta.Preguntas;
                // Fixed here; questions added to the list later are not counted.
                this.SizeListaPreguntas = this.ListaEncuesta.Count;
                this.CountLista = 0;

                this.IsVisibleFinish = false;
                this.IsVisibleNext = true;

                this.IsVisibleImgEncuesta = false;
                this.IsVisiblePreguntas = true;

                // Set explicitly because _isToggled already starts false, so the IsToggled
                // assignment below changes nothing and would not update IsVisiblePorque.
                this.IsVisiblePorque = true;
                this.IsToggled = false;

                #region ViewValue
                // Preselects the first rating so an answer exists even if the user taps nothing.
                this.Value1 = true;
                #endregion
                // The loop body runs once, with i = 0: it shows the first question's text and
                // copies the toggle state into that question.
                for (int i = 0; i < 1; i++)
                {
                    this.PreguntaDescripcion = this.ListaEncuesta[i].PreguntaDescripcion;
                    this.ListaEncuesta[i].IsVisiblePorque = this.IsToggled;
                    this.Value1 = true;

                }
            }
            catch (OperationCanceledException ex)
            {
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
            }
        }

        /// <summary>
        /// Records the answer for the question at CountLista and then moves on. Past the last
        /// question it swaps the questions for the image and the Next button for Finish.
        /// </summary>
        private async Task NextAnswer()
        {
            try
            {
                // Runs once, for i = CountLista.
                for (int i = CountLista; i < CountLista + 1; i++)
                {
                    // Each option maps to its own score (Value1 to 1 through Value5 to 5) and
                    // unselected ones map to 0. Since at most one is true, the single nonzero
                    // entry is the answer. Example: with Value3 on, the values are 0, 0, 3, 0, 0
                    // and result.Value is 3. With nothing selected, FirstOrDefault returns the
                    // default pair and Respuesta is 0.
                    Dictionary<string, int> eval = new Dictionary<string, int>();
                    eval.Add("Muy Satisfecho", Value1 ? 1 : 0);
                    eval.Add("Bastante Satisfecho", Value2 ? 2 : 0);
                    eval.Add("Algo Satisfecho", Value3 ? 3 : 0);
                    eval.Add("Poco Satisfecho", Value4 ? 4 : 0);
                    eval.Add("Nada Satisfecho", Value5 ? 5 : 0);
                    var result = eval.Where(a => a.Value != 0).FirstOrDefault();

                    var PreguntaEncuesta = new PreguntasModel
                    {
                        Id = ListaEncuesta[i].Id,
                        Respuesta = result.Value,
                        PreguntaDescripcion = ListaEncuesta[i].PreguntaDescripcion,
                        NoDescripcion = this.DescripcionPorque,
                        IsVisiblePorque = this.IsToggled,
                    };

                    // The slot is replaced with a new model rather than edited in place. Only Id,
                    // the rating, the text, the reason and the current toggle are kept.
                    ListaEncuesta[i] = PreguntaEncuesta;
                    eval.Clear();

                    // Resets to the first rating and clears the reason for the next question;
                    // IsToggled is not reset, so the toggle state carries over.
                    Value1 = true;
                    Value2 = false;
                    Value3 = false;
                    Value4 = false;
                    Value5 = false;
                    this.DescripcionPorque = null;
                }
                CountLista += 1;

                // Runs once, for the new CountLista. Example with three questions: answers go to
                // indices 0, 1 and 2. After the third, CountLista is 3, which is above 2, so the
                // finish state appears instead of a question.
                for (int i = CountLista; i < CountLista + 1; i++)
                {
                    if (CountLista <= SizeListaPreguntas - 1)
                    {
                        this.PreguntaDescripcion = this.ListaEncuesta[i].PreguntaDescripcion;
                    }
                    else if (CountLista > SizeListaPreguntas - 1)
                    {
                        // Next is hidden here. If NextAnswer still ran, ListaEncuesta[CountLista]
                        // would be out of range and the general catch would show the error alert.
                        this.IsVisiblePreguntas = false;
                        this.IsVisibleImgEncuesta = true;

                        this.IsVisibleNext = false;
                        this.IsVisibleFinish = true;
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is only logged; other failures also show an alert.
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
        /// <summary>
        /// Builds the submission from the answered list and sends it, then sets the ticket to
        /// Constants.Resuelto. The second call waits for the first and depends on its result.
        /// </summary>
        private async Task FinishAnswer()
        {
            try
            {
                // Satisfecho takes the toggle's final state and Estado is always true. The user
                // fields come from App's static values, not from the survey being answered.
                var EncuestaResponder = new EncuestaModel
                {
                    Id = ModelEncuesta.Id,
                    Ticket = ModelEncuesta.Ticket,
                    Usuario = new UsuarioModel
                    {
                        Id = App.UserIdSSO,
                        Nombre = App.UserName
                    },
                    Satisfecho = this.IsToggled,
                    Estado = true,
                    Preguntas = this.ListaEncuesta,
                };

                // The survey Id goes in the path and the body; the ticket call below uses
                // ModelTecnico.Id instead.
                var response = await this.apiService.Put(
                   Constants.UrlFieldService,
                   "/api/v1/Tareas/" + ModelEncuesta.Id,
                   "Bearer",
                   App.Token,
                   EncuestaResponder);

                // When the survey PUT fails without throwing, its message is shown and the page
                // stays put, so the user can press Finish again.
                if (response.IsSuccess)
                {
                    var UpdTicket = new CambiarEstadoModel
                    {
                        Estado = Constants.Resuelto
                    };

                    // This runs only after the survey PUT succeeds; the success alert and
                    // navigation follow only a state change that succeeded.
                    var responseTick = await this.apiService.Put(
                       Constants.UrlFieldService,
                       "/api/v1/Ticket/CambiarEstado/" + ModelTecnico.Id,
                       "Bearer",
                       App.Token,
                       UpdTicket);
                    // At this point the survey PUT has already succeeded. The error is shown and
                    // the page stays, and pressing Finish again sends both requests once more.
                    if (!responseTick.IsSuccess)
                    {
                        await this.dialogService.ShowAlertAsync(responseTick.Message, "Error", "Ok");
                        return;
                    }

                    this.dialogService.ShowSuccessAlert("Encuesta Enviada");

                    this.navigationService.NavigateOnPage("TareasPendientesByCliente");
                }
                else
                {
                    await this.dialogService.ShowAlertAsync(response.Message, "Error", "Ok");
                }

            }
            catch (OperationCanceledException ex)
            {
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including a null response or model, is logged and reported
                // with a generic alert, and the page stays where it is.
                Debug.WriteLine("Ha ocurrido un error", ex.Message);
                await this.dialogService.ShowAlertAsync("Ha ocurrido un error", "Error", "Ok");
            }
        }
    }
}
