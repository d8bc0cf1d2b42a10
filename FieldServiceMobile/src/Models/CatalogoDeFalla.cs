/*
 * SQLite row for one fault description; the int key is auto-assigned and IdTarea references a
 * TicketSolucionModel row.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class CatalogoDeFalla
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Descripcion { get; set; }

        [ForeignKey(typeof(TicketSolucionModel))]
        public string IdTarea { get; set; }

    }
}
