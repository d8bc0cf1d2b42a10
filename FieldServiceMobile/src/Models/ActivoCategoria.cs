/*
 * Asset category with an id, a description and its list of fault catalog entries.
 */
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    public class ActivoCategoria
    {
        public string Id { get; set; }

        public string Descripcion { get; set; }

        public virtual List<CatalogoDeFalla> CatalogoFallas { get; set; }

    }
}
