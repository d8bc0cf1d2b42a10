/*
 * Describes a zone router entry: the ticket classifications and zones assigned to one user within
 * a company, plus an active flag.
 */
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class EnrrutadorZonaModel
    {
        public string Id { get; set; }
        public virtual List<TicketClasificacionModel> TicketClasificacion { get; set; }
        /// <summary>
        /// UsuarioVModel carries only the user's id, name and email.
        /// </summary>
        public UsuarioVModel Usuario { get; set; }
        public List<ObjetoZonaModel> Zonas { get; set; }
        public string IdEmpresa { get; set; }
        public bool EstaActivo { get; set; }
    }

    public class UsuarioVModel
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Same shape as ObjetoZonaModel, which is the type the Zonas list uses.
    /// </summary>
    public class ObjetoZonaVModel
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }
}
