/*
 * SQLite row naming an asset by IdActivo, NombreActivoLicencia and Categoria; the int key is
 * auto-assigned and IdTarea links to a TareaPendiente.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class ActivoLicenciaModel
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }

        public string IdActivo { get; set; }

        public string NombreActivoLicencia { get; set; }

        public string Categoria { get; set; }

        [ForeignKey(typeof(TareaPendiente))]
        public string IdTarea { get; set; }
    }
}
