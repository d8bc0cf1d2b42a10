/*
 * Plain question data with no storage attributes, carrying the question text, an integer answer
 * and flags for default, active and visibility states.
 */
namespace FieldServiceMobile.Models
{
    public class PreguntasModel
    {
        public string Id { get; set; }
        public string PreguntaDescripcion { get; set; }
        public int Respuesta { get; set; }
        public string NoDescripcion { get; set; }
        public bool Predeterminada{ get; set; }
        public bool EstaActivo { get; set; }
        public bool IsVisiblePorque { get; set; }
    }
}
