/*
 * A stored ticket solution keyed by the server's string Id, whose images, causes, symptoms and
 * spare parts are one-to-many relations.
 */
namespace FieldServiceMobile.Models
{
    using System.Collections.Generic;
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;

    public class TicketSolucionModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string UsuarioCierreId { get; set; }
        public string DescripcionSolucion { get; set; }
        public bool PendingSyncApi { get; set; }
        /// <summary>
        /// Cascade delete removes these related rows only when the solution itself is deleted
        /// recursively, for example through DeleteRecursive with true.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.CascadeDelete)]
        public virtual List<ImagenModel> Soportes { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.CascadeDelete)]
        public virtual List<CatalogoDeFalla> Causas { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.CascadeDelete)]
        public virtual List<CatalogoDeFalla> sintomas { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.CascadeDelete)]
        public virtual List<InventarioViewModel> RepuestosUtilizados { get; set; }
    }
}
