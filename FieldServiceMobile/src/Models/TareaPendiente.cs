/*
 * A stored pending task keyed by the server's string Id. Its site, asset and impediment are
 * one-to-one relations, its start and end are stored in UTC and read through local-time
 * properties, and its display-only values are marked Ignore.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;
    using System;
    using Xamarin.Forms;

    public class TareaPendiente
    {
        /// <summary>
        /// Not auto-incremented, so the Id must be set before insert and must be unique.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string TicketClasificacion { get; set; }
        public string ColorEstado { get; set; }
        public string TicketDescripcion { get; set; }
        public string TicketUsuarioCreador { get; set; }
        public string UsuarioCierreId { get; set; }
        public string TicketCorreoUsuarioCreador { get; set; }
        public DateTime start { get; set; } // This is stored in UTC 
        public DateTime startConvert
        {
            // ToLocalTime treats an Unspecified Kind as UTC and leaves Local values unchanged,
            // e.g. 14:00 UTC reads as 09:00 at UTC-5; a local time set here is stored as UTC.
            get { return start.ToLocalTime(); }
            set { start = value.ToUniversalTime(); }
        }

        public DateTime end { get; set; } // This is stored in UTC 
        public DateTime endConvert
        {
            // Same conversion as startConvert, applied to the end time.
            get { return end.ToLocalTime(); }
            set { end = value.ToUniversalTime(); }
        }
        public DateTime? FechaCreacion { get; set; }
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFinal { get; set; }
        public string DescripcionSolucion { get; set; }
        public string IdPrioridad { get; set; }
        public bool EstadoIniciar { get; set; }
        public bool EstadoImpedimento { get; set; }
        public bool EstadoResolver { get; set; }
        public long CodigoTicket { get; set; }
        public long? NumeroOrden { get; set; }
        public long? CuentaContable { get; set; }

        /// <summary>
        /// Read-only text for display; for example, 1234 gives "Codigo: 1234".
        /// </summary>
        public string CodigoTicketConvert { get { return "Codigo: " + CodigoTicket; } }
        /// <summary>
        /// Filled only when the task is read with children; a plain table read leaves it null.
        /// </summary>
        [OneToOne]
        public SedeActivoLicenciaModel Sede { get; set; }
        [OneToOne]
        public ActivoLicenciaModel ActivoLicencia { get; set; }
        public string Estado { get; set; }
        public bool EsImpedimento { get; set; }
        [OneToOne]
        public ImpedimentoTecnicoModel Impedimento { get; set; }
        /// <summary>
        /// Ignored properties are not stored, so after a read they hold their defaults until code
        /// sets them.
        /// </summary>
        [Ignore]
        public ListCatalogoFallasByIDModel ListaCatalogoFalla { get; set; }
        [Ignore]
        public bool IsVisibleImpedimentTask { get; set; }
        [Ignore]
        public bool IsVisibleStarTask { get; set; }
        [Ignore]
        public bool IsVisibleSolveTask{ get; set; }
        [Ignore]
        public FileImageSource EstadoImagen { get; set; }
    }
}
