/*
 * Shows the client request details of a ticket that arrives through MessagingCenter under the name
 * "DetalleSolicitudMessaging". Each message replaces MessageTecnico. A non-null ticket is then
 * copied into string and site properties that notify their bindings only when their value changes.
 * A null message clears MessageTecnico but leaves the earlier detail fields untouched.
 */
using FieldServiceMobile.Models;
using Xamarin.Forms;
using System.ComponentModel;
using System;
using System.Threading.Tasks;

namespace FieldServiceMobile.ViewModels
{
    public class DetalleSolicitudClienteViewModel : INotifyPropertyChanged
    {
        #region Atributos
        /// <summary>
        /// The last ticket received from the message; the detail fields below are derived from it.
        /// </summary>
        TicketTecnicosModel _messageTecnico;
        string _codigo;
        string _nombreActivo;
        string _prioridad;
        SedeActivoLicenciaModel _sede;
        string _fechaSolicitud;
        string _fechaInicio;
        string _fechaFin;
        string _fechaCierre;
        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Propiedades
        public TicketTecnicosModel MessageTecnico
        {
            set
            {
                // Assigning the same value again raises no event; the same rule holds for every
                // property in this class.
                if (_messageTecnico != value)
                {
                    _messageTecnico = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MessageTecnico)));
                }
            }
            get { return _messageTecnico; }
        }

        public string Codigo
        {
            set
            {
                if (_codigo != value)
                {
                    _codigo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Codigo)));
                }
            }
            get { return _codigo; }
        }

        public string Prioridad
        {
            set
            {
                if (_prioridad != value)
                {
                    _prioridad = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Prioridad)));
                }
            }
            get { return _prioridad; }
        }

        public string NombreActivo
        {
            set
            {
                if (_nombreActivo != value)
                {
                    _nombreActivo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NombreActivo)));
                }
            }
            get { return _nombreActivo; }
        }

        public string FechaSolicitud
        {
            set
            {
                if (_fechaSolicitud != value)
                {
                    _fechaSolicitud = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FechaSolicitud)));
                }
            }
            get { return _fechaSolicitud; }
        }

        public string FechaInicio
        {
            set
            {
                if (_fechaInicio != value)
                {
                    _fechaInicio = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FechaInicio)));
                }
            }
            get { return _fechaInicio; }
        }

        public string FechaFin
        {
            set
            {
                if (_fechaFin != value)
                {
                    _fechaFin = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FechaFin)));
                }
            }
            get { return _fechaFin; }
        }
        public string FechaCierre
        {
            set
            {
                if (_fechaCierre != value)
                {
                    _fechaCierre = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FechaCierre)));
                }
            }
            get { return _fechaCierre; }
        }
        public SedeActivoLicenciaModel Sede
        {
            set
            {
                if (_sede != value)
                {
                    _sede = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Sede)));
                }
            }
            get { return _sede; }
        }
        #endregion

        #region Costructores
        public DetalleSolicitudClienteViewModel()
        {
            // The ticket itself is the message sender, and the null source means messages from any
            // sender are accepted. The subscription is tied to this object as subscriber.
            MessagingCenter.Subscribe<TicketTecnicosModel>(this, "DetalleSolicitudMessaging", (message) =>
            {
                // The assignment happens before the null check, so a null message still clears
                // MessageTecnico and raises its change.
                MessageTecnico = message;

                if (MessageTecnico != null)
                {
                    // LoadDetailClient awaits nothing, so all fields are assigned on this thread
                    // before the handler returns.
                    LoadDetailClient();
                }
            }, null);
        }
        async Task LoadDetailClient()
        {
            try
            {
                // The assignments run in order. If any step throws, for example because
                // ActivoLicencia is null, the empty catch swallows the exception: fields assigned
                // before it keep their new values and later ones keep the previous ticket's
                // values.
                Codigo = MessageTecnico.CodigoTicket.ToString();
                NombreActivo = MessageTecnico.ActivoLicencia.NombreActivoLicencia;
                Prioridad = MessageTecnico.IdPrioridad;
                Sede = MessageTecnico.Sede;
                // The displayed start and end come from start and end, while FechaCierre comes
                // from FechaFinal.
                FechaInicio = MessageTecnico.start.ToString();
                FechaFin = MessageTecnico.end.ToString();
                FechaCierre = MessageTecnico.FechaFinal.ToString();
                FechaSolicitud = MessageTecnico.FechaCreacion.ToString();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
