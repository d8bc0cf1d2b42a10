/*
 * Plain ticket data with no storage attributes. It holds the ticket's site, asset, users, times,
 * state, solution, causes, symptoms, impediments, hoses and comments, and NumeroManguerasModel
 * pairs a hose count with a product.
 */
namespace FieldServiceMobile.Models
{
    using System;
    using System.Collections.Generic; 

    public class TicketModel
    {
        public int IdTicket { get; set; }
        public string Id { get; set; }
        public SedeActivoLicenciaModel Sede { get; set; }
        public string IdPrioridad { get; set; }
        public UsuarioTicketModel UsuarioCreador { get; set; }
        public string IdEnrrutador { get; set; }
        public UsuarioTicketModel Tecnico { get; set; }
        public ActivoLicenciaModel ActivoLicencia { get; set; }
        public string TicketDescripcion { get; set; }
        /// <summary>
        /// Has no setter and returns the current time on every read, so it gives the time the
        /// object is read or serialized, not the time the ticket was made.
        /// </summary>
        public DateTime FechaCreacion { get { return DateTime.Now ; } }
        public string TicketClasificacion { get; set; }
        public virtual List<ImagenModel> Soportes { get; set; }
        /// <summary>
        /// Only start is nullable; end, FechaInicio and FechaFinal hold DateTime.MinValue when
        /// unset.
        /// </summary>
        public DateTime? start { get; set; }
        public DateTime end { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFinal { get; set; }
        public string Estado { get; set; }
        public string DescripcionSolucion { get; set; }
        public virtual List<CatalogoDeFalla> Causas { get; set; }
        public bool EsInviable { get; set; }
        public string InviableDescripcion { get; set; }
        public bool EsImpedimento { get; set; }
        public virtual List<ImpedimentoTecnicoModel> Impedimento { get; set; }
        public virtual List<NumeroManguerasModel> NumeroMangueras { get; set; }
        public string Empresa { get; set; }
        public bool CausaModificada { get; set; }
        public virtual  List<ComentariosModel> Comentarios { get; set; }
        public string ClaseAviso { get; set; }
        public int CodigoTicket { get; set; }
        public virtual List<MangueraViewModel> ManguerasAfectadas { get; set; }
        public virtual List<CatalogoDeFalla> Sintomas { get; set; }
    }
    /// <summary>
    /// A hose count together with the product it applies to.
    /// </summary>
    public class  NumeroManguerasModel
    {
        public int Numero { get; set; }
        public string Producto { get; set; }
    }
}
