/*
 * Plain site data: an id, a name and a zone object.
 */
namespace FieldServiceMobile.Models
{
    public class SedeModel
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public virtual ObjetoZonaModel Zona { get; set; }
    }
}
