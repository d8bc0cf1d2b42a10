/*
 * A stored site with a local auto-increment key and the server's string Id. IdTarea holds the
 * string Id of the TareaPendiente whose Sede this row is.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;

    public class SedeActivoLicenciaModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdSede { get; set; }
        public string Id { get; set; }
        public string NombreSede { get; set; }
        public string Zona { get; set; }
        [ForeignKey(typeof(TareaPendiente))]
        public string IdTarea { get; set; }
    }
}
