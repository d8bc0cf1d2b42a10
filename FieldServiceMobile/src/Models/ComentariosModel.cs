/*
 * Holds one comment in both formatted and unformatted text, with its date, author and the list of
 * users tagged in it.
 */
using System;
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class ComentariosModel
    { 
        public string Comentario { get; set; }
        public string ComentarioSinFormato { get; set; }
        public DateTime FechaComentario { get; set; }
        public string Usuario { get; set; }
        public List<UsuarioTicketModel> UsuariosEtiquetados { get; set; }
    }
}
