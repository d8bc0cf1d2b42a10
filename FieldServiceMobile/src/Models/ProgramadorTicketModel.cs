/*
 * Plain ticket data with no storage attributes, holding the ticket's creator, classification,
 * start and end times, site and asset, plus a Xamarin.Forms image source for its state.
 */
namespace FieldServiceMobile.Models
{
    using System;
    using Xamarin.Forms;

    public class ProgramadorTicketModel
    {
        public string Id { get; set; }
        public string UsuarioCreador { get; set; }
        public string TicketClasificacion { get; set; }
        public string TicketDescripcion { get; set; }
        public DateTime FechaCreacion { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public string IdPrioridad { get; set; }
        public SedeActivoLicenciaModel Sede { get; set; }
        public ActivoLicenciaModel ActivoLicencia { get; set; }
        public FileImageSource EstadoImagen { get; set; }
    }
}
