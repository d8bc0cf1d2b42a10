/*
 * Records impediments reported on a task, once as a SQLite row linked to TareaPendiente and once
 * as a plain list item.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System;

namespace FieldServiceMobile.Models
{
    public class ImpedimentoTecnicoModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Usuario { get; set; }
        /// <summary>
        /// Fecha is nullable, so a record can exist without a date.
        /// </summary>
        public DateTime? Fecha { get; set; }
        public string Evento { get; set; }
        public bool Repuestos { get; set; }   
        
        [ForeignKey(typeof(TareaPendiente))]
        public string IdTarea { get; set; }
    }

    /// <summary>
    /// Carries the same fields as ImpedimentoTecnicoModel but with a string Id and no SQLite key or
    /// foreign key.
    /// </summary>
    public class ListaImpedimentoTecnicoModel
    {
        public string Id { get; set; }
        public string Usuario { get; set; }
        public DateTime? Fecha { get; set; }
        public bool Repuestos { get; set; }
        public string Evento { get; set; }
    }
}
