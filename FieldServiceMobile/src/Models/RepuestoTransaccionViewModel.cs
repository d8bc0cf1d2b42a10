/*
 * A stored spare part with a local auto-increment key, linked to an InventarioViewModel row
 * through IdInventario.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;
    public class RepuestoTransaccionViewModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdRepuestos { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Ignored properties are not stored, so Cantidad and isCheked come back as 0 and false
        /// when rows are read.
        /// </summary>
        [Ignore]
        public int Cantidad { get; set; }
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string Marca { get; set; }
        public string Referencia { get; set; }
        [Ignore]
        public bool isCheked { get; set; }
        public bool Retornable { get; set; }
        public string AreaId { get; set; }
        [ForeignKey(typeof(InventarioViewModel))]
        public int IdInventario { get; set; }
    }

}
