/*
 * Stores a quantity of a RepuestoTransaccionViewModel with a BuenEstado flag in SQLite, linked to
 * a TicketSolucionModel through IdTarea.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class InventarioViewModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Cantidad { get; set; }
        /// <summary>
        /// Deleting this row recursively through SQLite-Net Extensions also removes the related
        /// Repuesto.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.CascadeDelete)]
        public RepuestoTransaccionViewModel Repuesto { get; set; }
        public bool BuenEstado { get; set; }

        [ForeignKey(typeof(TicketSolucionModel))]
        public string IdTarea { get; set; }
    }
}
