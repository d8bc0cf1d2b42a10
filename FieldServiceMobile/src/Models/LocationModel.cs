/*
 * Stores an address with a type, latitude and longitude in SQLite, linked through IdUbicacion to a
 * UsuarioUbicacionModel.
 */
using Newtonsoft.Json;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class LocationModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdLocation { get; set; }
        public string Direccion { get; set; }        
        public string Type { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        /// <summary>
        /// Ignore keeps this list out of the table, so coordinates persist only as Latitud and
        /// Longitud.
        /// </summary>
        [Ignore]
        public List<double> Coordinates { get; set; }

        [ForeignKey(typeof(UsuarioUbicacionModel))]
        public int IdUbicacion { get; set; }
    }

}
