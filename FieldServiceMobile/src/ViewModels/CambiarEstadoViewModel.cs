/*
 * Holds one settable Estado string; the constructor sets nothing.
 */
namespace FieldServiceMobile.ViewModels
{
    public class CambiarEstadoViewModel
    {
        #region Atributos
        public string Estado { get; set; }

        #endregion
        #region Constructores

        public CambiarEstadoViewModel()
        {
        }

        #endregion
    }
}
