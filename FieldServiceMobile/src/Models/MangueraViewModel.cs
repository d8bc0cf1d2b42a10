/*
 * Describes one manguera: numeric id, product name and id, surtidor and manguera codes, capacity
 * in gallons per minute, and an out-of-service flag.
 */
using System;

namespace FieldServiceMobile.Models
{
    public class MangueraViewModel
    {
        public Int32 MangueraID { get; set; }
        public string NombreProducto { get; set; }
        public string CodigoSurtidor { get; set; }
        public string CodigoManguera { get; set; }
        public double CapacidadGalonesMinuto { get; set; }
        public bool FueraDeServicio { get; set; }
        public Int32 ProductoID { get; set; }
    }
}
