/*
 * Holds a zone's id and description; EnrrutadorZonaModel.Zonas lists these.
 */
namespace FieldServiceMobile.Models
{
    public class ObjetoZonaModel
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }
}
