/*
 * Asset with id, description and an ActivoCategoria holding its fault list.
 */
namespace FieldServiceMobile.Models
{
    public class ActivoTicketProject
    {
        public string Id { get; set; }

        public string Descripcion { get; set; }
        
        public ActivoCategoria Categoria { get; set; }
    }
}
