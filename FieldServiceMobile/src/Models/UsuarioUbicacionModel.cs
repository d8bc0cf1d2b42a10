/*
 * A stored location report. IdUbicacion is assigned on insert and is how GuardarUbicacionDB
 * matches confirmed reports. Usuario and Location are one-to-one relations, filled only when the
 * report is read with children.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;
    using System;

    public class UsuarioUbicacionModel
    {
        [PrimaryKey, AutoIncrement]
        public int IdUbicacion { get; set; }
        public string Id { get; set; }
        public string IdEmpresa { get; set; }
        [OneToOne]
        public UsuarioTicketModel Usuario { get; set; }
        public DateTime FechaReporte { get; set; }
        public DateTime FechaSistema { get; set; }
        [OneToOne]
        public LocationModel Location { get; set; }
        public string EstadoGPS { get; set; }
        public string Observacion { get; set; }
    } 
 }
