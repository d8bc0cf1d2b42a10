/*
 * Maps one SQLite table row: a text value and a message for a named field, tied by nullable ids to
 * a task, a module, a control type, a module control and a location, with their descriptions and
 * an index.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace FieldServiceMobile.Models
{
    public class TareaFields
    {        
        /// <summary>
        /// The key is nullable and auto-incremented, so it stays null until an insert assigns it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long? Id { get; set; }
        public long? IdModulo { get; set; }
        public string Campo { get; set; }
        public long? IdTarea { get; set; }
        public long? IdTipoControl { get; set; }
        public string TipoControlDesc { get; set; }
        public long? IdModuloControl { get; set; }
        public string ModuloControlDesc { get; set; }
        public string Valor { get; set; }
        public string Mensaje { get; set; }
        public long? Indice { get; set; }
        public long? IdLocalizacion { get; set; }
    }
}
