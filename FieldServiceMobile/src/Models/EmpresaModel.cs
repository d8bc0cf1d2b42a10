/*
 * Describes a company with its ticket classifications and two code strings, tied to a
 * LoginCompanyUserModel through IdUsuario.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class EmpresaModel
    {
        public string Id { get; set; }
        public string IdEmpresaSSO { get; set; }
        public string NombreEmpresa { get; set; }
        /// <summary>
        /// No relationship attribute marks this list, unlike the OneToMany lists in the other
        /// models.
        /// </summary>
        public virtual List<TicketClasificacionModel> TicketClasificacion { get; set; }
        public string CodigoAveriaSap { get; set; }
        public string CodigoSolicitudSap { get; set; }

        [ForeignKey(typeof(LoginCompanyUserModel))]
        public string IdUsuario { get; set; } 
    }
}
