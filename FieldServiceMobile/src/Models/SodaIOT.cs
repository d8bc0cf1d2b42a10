/*
 * Holds fault catalogs stored in SQLite plus small transfer types. A ListCatalogoFallasByIDModel
 * row owns its CatalogoDeFallasTareasModel entries through IdCatalogo, and deleting it recursively
 * deletes them.
 */
using System.Collections.Generic;

namespace FieldServiceMobile.Models
{
    /// <summary>
    /// One fault description belonging to a catalog.
    /// </summary>
    public class CatalogoDeFallasTareasModel
    {
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.AutoIncrement]
        public int Id { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// IdCatalogo is an int, so it refers to the generated IdCatalogoDb key, not the string Id.
        /// </summary>
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(ListCatalogoFallasByIDModel))]
        public int IdCatalogo { get; set; }
}

    public class ModelDB
    {
        public string Nombre { get; set; }
    }

    public class ListCatalogoFallasByIDModel
    {
        /// <summary>
        /// IdCatalogoDb is the locally generated key; the string Id is kept as a separate value.
        /// </summary>
        [SQLite.Net.Attributes.PrimaryKey, SQLite.Net.Attributes.AutoIncrement]

        public int IdCatalogoDb { get; set; }
        public string Id { get; set; }
        [SQLiteNetExtensions.Attributes.OneToMany(CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.CascadeDelete)]
        public virtual List<CatalogoDeFallasTareasModel> CatalogoFallas { get; set; }
    }

    /// <summary>
    /// Pairs an application name with a user name, the same two fields CompanyModel stores.
    /// </summary>
    public class ListCompanyByUserName
    {
        public string ApplicationName { get; set; }
        public string UserName { get; set; }
    }

    public class CatalogoSintomasModel
    {
        public string Descripcion { get; set; }
    }   

    public class ClasificacionZonaModel
    {
        public string Clasificacion { get; set; }
        public string Zona { get; set; }
    }
}
