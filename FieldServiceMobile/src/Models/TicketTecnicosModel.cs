/*
 * Plain ticket data with no storage attributes. It holds the creator, technician, times, state,
 * site, asset, causes and affected hoses, plus IsVisibleEncuesta as a display flag.
 */
namespace FieldServiceMobile.Models
{
    using System;
    using System.Collections.Generic;

    public class TicketTecnicosModel
    {
        public string Id { get; set; }
        public string TicketClasificacion { get; set; }
        public UsuarioTicketModel UsuarioCreador { get; set; }
        public string TicketDescripcion { get; set; }
        public UsuarioTicketModel Tecnico { get; set; }
        /// <summary>
        /// Unlike TareaPendiente, this class has no UTC conversion properties for start and end;
        /// the values are used as set.
        /// </summary>
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public DateTime FechaCreacion { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFinal { get; set; }
        public string DescripcionSolucion { get; set; }
        public string IdPrioridad { get; set; }
        public SedeActivoLicenciaModel Sede { get; set; }
        public ActivoLicenciaModel ActivoLicencia { get; set; }
        public string Estado { get; set; }
        public bool EsImpedimento { get; set; }
        public string Empresa { get; set; }
        public virtual List<CatalogoDeFalla> Causas { get; set; }
        public int CodigoTicket { get; set; }
        public bool IsVisibleEncuesta { get; set; }
        public virtual List<MangueraViewModel> ManguerasAfectadas { get; set; }
    }

}
