/*
 * A stored latitude and longitude pair with its own auto-increment key, tied to a LocationModel
 * row through IdLocation.
 */
namespace FieldServiceMobile.Models
{
    using SQLite.Net.Attributes;
    using SQLiteNetExtensions.Attributes;

    public class PosicionGPS
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public double Latitud { get; set; }
        public double Longitud { get; set; }
        [ForeignKey(typeof(LocationModel))]
        public int IdLocation { get; set; }
    }
}
