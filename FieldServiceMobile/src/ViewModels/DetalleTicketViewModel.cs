/*
 * Holds the pending task received through MessagingCenter under the name "DetalleTicketMessaging"
 * and exposes it to bindings as MessageTicket.
 */
using FieldServiceMobile.Models;
using Xamarin.Forms;
using System.ComponentModel;

namespace FieldServiceMobile.ViewModels
{
    public class DetalleTicketViewModel : INotifyPropertyChanged
    {
        #region Atributos
        TareaPendiente _messageTicket;
        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Propiedades
        public TareaPendiente MessageTicket
        {
            set
            {
                if (_messageTicket != value)
                {
                    _messageTicket = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MessageTicket)));
                }
            }
            get { return _messageTicket; }
        }
        #endregion

        #region Constructor
        public DetalleTicketViewModel()
        {
            // The TareaPendiente is the message sender, and the null source accepts any sender.
            // Each message replaces the previous task, and a PropertyChanged event is raised only
            // when the reference differs.
            MessagingCenter.Subscribe<TareaPendiente>(this, "DetalleTicketMessaging", (message) =>
            {
                MessageTicket = message;
            }, null);
        }
        #endregion
    }
}
