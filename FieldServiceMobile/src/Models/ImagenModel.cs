/*
 * Stores an image in SQLite with its name and format, with fields for raw bytes and for a Base64
 * string, linked to a TicketSolucionModel through IdTarea.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System;

namespace FieldServiceMobile.Models
{
    public class ImagenModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public String Nombre { get; set; }
        public String Formato { get; set; }        
        public byte[] FileBson { get; set; }
        public string Base64 { get; set; }
        [ForeignKey(typeof(TicketSolucionModel))]
        public string IdTarea { get; set; }
    }
}
