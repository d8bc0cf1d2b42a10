/*
 * Holds a single string field, Estado, and nothing else.
 */
namespace FieldServiceMobile.Models
{
    public class CambiarEstadoModel
    {
        public string Estado { get; set; }
    }
}
