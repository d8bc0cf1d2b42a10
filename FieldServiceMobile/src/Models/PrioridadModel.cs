/*
 * A stored priority whose local auto-increment key, IdPrioridad, is separate from the string Id it
 * carries.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;

    public class PrioridadModel
    {
        [PrimaryKey,AutoIncrement]
        public int IdPrioridad { get; set; }
        public string Id { get; set; }
        public string Descripcion { get; set; }  
    }
}
