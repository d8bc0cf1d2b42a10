/*
 * Plain classification data: an id, a code and a description.
 */
namespace FieldServiceMobile.Models
{
    public class TicketClasificacionModel
    {
        public string Id { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
    }
}
