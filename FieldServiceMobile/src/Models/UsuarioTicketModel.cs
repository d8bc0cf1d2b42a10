/*
 * A stored user with a local auto-increment key kept apart from the server's string Id. It is
 * linked through IdUbicacion to the location report that owns it.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;

    public class UsuarioTicketModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdUsuario { get; set; }
        public string Id { get; set; }
        public string Email { get; set; }
        public string Nombre { get; set; }
        public string CodigoTecnicoSap { get; set; }

        [ForeignKey(typeof(UsuarioUbicacionModel))]
        public int IdUbicacion { get; set; }
    }
}
