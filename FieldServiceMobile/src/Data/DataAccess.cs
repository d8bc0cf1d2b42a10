/*
 * Wraps one SQLite connection for the app's local store. The constructor opens the database file
 * in the directory given by the platform's IConfig service and makes sure each listed model has a
 * table. The other methods pass reads, writes, deletes and raw queries through to that connection,
 * some of them through the SQLiteNetExtensions relation helpers. One instance owns its connection
 * until Dispose closes it, so each caller should dispose the instance it creates.
 */
namespace FieldServiceMobile.Data
{
    using FieldServiceMobile.Models;
    using FieldServiceMobile.Services.Interfaces;
    using SQLite.Net;
    using SQLiteNetExtensions.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Xamarin.Forms;

    public class DataAccess : IDisposable
    {
        /// <summary>
        /// Opened in the constructor and closed only by Dispose; every method uses it.
        /// </summary>
        private SQLiteConnection connection;        

        public DataAccess()
        {
            IConfig config = DependencyService.Get<IConfig>();
            // The file name is fixed, so every instance opens the same database. The true argument
            // asks the library to store DateTime values as ticks.
            connection = new SQLiteConnection(config.Platform, Path.Combine(config.DirectoryDB, "FieldServiceProd35.db3"), true);
            // CreateTable creates a table only when it is missing, so this runs on every
            // construction and leaves existing rows in place.
            connection.CreateTable<LoginCompanyUserModel>();
            connection.CreateTable<CompanyModel>();
            connection.CreateTable<GetRoleModel>();
            connection.CreateTable<PrioridadModel>();
            connection.CreateTable<SedeActivoLicenciaModel>();
            connection.CreateTable<ActivoLicenciaModel>();
            connection.CreateTable<TareaPendiente>();
            connection.CreateTable<ImpedimentoTecnicoModel>();
            connection.CreateTable<ImagenModel>();

            connection.CreateTable<RepuestoTransaccionViewModel>();
            connection.CreateTable<InventarioViewModel>();
            connection.CreateTable<TicketSolucionModel>();
            connection.CreateTable<CatalogoDeFalla>();
            connection.CreateTable<ListCatalogoFallasByIDModel>();
            connection.CreateTable<CatalogoDeFallasTareasModel>();

            connection.CreateTable<UsuarioUbicacionModel>();
            connection.CreateTable<UsuarioTicketModel>();
            connection.CreateTable<LocationModel>();

        }

        /// <summary>
        /// Loads the rows and returns the first one whose GetHashCode equals pk, or null if none
        /// matches. With WithChildren, every row is read with its relations before the filter runs.
        /// </summary>
        public T Find<T>(int pk, bool WithChildren) where T : class
        {
            if (WithChildren)
            {
                return connection.GetAllWithChildren<T>().FirstOrDefault(m => m.GetHashCode() == pk);
            }
            else
            {
                return connection.Table<T>().FirstOrDefault(m => m.GetHashCode() == pk);
            }
        }

        /// <summary>
        /// The flag is passed on as the library's recursive switch, so true also loads the children
        /// of the children.
        /// </summary>
        public T FindWithChildren<T>(object pk, bool WithChildren) where T : class
        {

            return connection.FindWithChildren<T>(pk,WithChildren);

        }

        public void Insert<T>(T model)
        {
            connection.Insert(model);
        }

        public void Update<T>(T model)
        {
            connection.Update(model);
        }

        /// <summary>
        /// With recursive false, only this row is deleted, and related rows must be deleted on
        /// their own, as GuardarUbicacionDB does.
        /// </summary>
        public void DeleteRecursive<T>(T model, bool recursive)
        {
            
            connection.Delete(model,recursive);
            
        }

        public void DropTable<T>()
        {
            connection.DropTable<T>();
        }

        public void UpdateWithChildren<T>(T model)
        {
            try
            {
                // Exceptions from the library reach the caller unchanged.
                connection.UpdateWithChildren(model);
            }
            catch(ArgumentException)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Returns a new list on each call; with WithChildren, the relation properties are filled
        /// from their own tables.
        /// </summary>
        public List<T> GetList<T>(bool WithChildren) where T : class
        {
            if (WithChildren)
            {
                return connection.GetAllWithChildren<T>().ToList();
            }
            else
            {
                return connection.Table<T>().ToList();
            }
        }

        public T GetChildrenById<T>(string id) where T : class
        {

            // Always loads relations recursively; id must be the row's primary key value.
            return connection.GetWithChildren<T>(id,true);

        }

        /// <summary>
        /// Runs raw SQL with ? placeholders bound from parametros in order. Any failure returns
        /// null instead of throwing, so callers must check for null.
        /// </summary>
        public List<T> Query<T>(string query, params object[] parametros) where T : class
        {
            try
            {
                return connection.Query<T>(query, parametros);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
