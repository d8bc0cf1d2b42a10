/*
 * Holds a survey about a ticket: the ticket, the answering user, a satisfied flag, a state flag,
 * its questions and free-text observations.
 */
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class EncuestaModel
    {
        public string Id { get; set; }
        public virtual TicketTecnicosModel Ticket { get; set; }
        public virtual UsuarioModel Usuario { get; set; }
        public bool Satisfecho { get; set; }
        public bool Estado { get; set; }
        public virtual List<PreguntasModel> Preguntas { get; set; }
        public string Observaciones { get; set; }
    }

}
