/*
 * Plain user data: an id and a name.
 */
namespace FieldServiceMobile.Models
{
    public class UsuarioModel
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
    }
}
