/*
 * Wraps DataAccess for generic SQLite reads and writes. Every method opens its own DataAccess in a
 * using block and disposes it before returning, so no connection or transaction spans two calls.
 * Writes hand back the same model object they were given, and reads return what DataAccess
 * returns, with lists copied by ToList. InsertOrUpdate chooses between insert and update by
 * looking up the primary key, and Save repeats it for each item.
 */
using FieldServiceMobile.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldServiceMobile.Services
{
    public class DataService
    {
        /// <summary>
        /// Returns the instance that was passed in after the insert, not a copy read back from the
        /// table.
        /// </summary>
        public T Insert<T>(T model)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                dataAccess.Insert(model);
                return model;
            }
        }
        public T Update<T>(T model)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                dataAccess.Update(model);
                return model;
            }
        }
        /// <summary>
        /// The recursive flag goes unchanged to DataAccess.DeleteRecursive.
        /// </summary>
        public void DeleteRecursive<T>(T model, bool recursive)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                dataAccess.DeleteRecursive(model, recursive);
            }
        }

        public void DropTable<T>()
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                dataAccess.DropTable<T>();
            }
        }

       public T UpdateWithChildren<T>(T model)
        {
            using (DataAccess dataAccess = new DataAccess())
            {
                dataAccess.UpdateWithChildren(model);
                return model;
            }
        }
        public T FindWithChildren<T>(object pk, bool WithChildren) where T : class
        {
            using (var dataAccess = new DataAccess())
            {
                return dataAccess.FindWithChildren<T>(pk, WithChildren);
            }
        }
        public T GetChildrenByID<T>(string id) where T : class
        {
            using (var dataAccess = new DataAccess())
            {
                return dataAccess.GetChildrenById<T>(id);
            }
        }
        public List<T> Get<T>(bool withChildren) where T : class
        {
            using (var dataAccess = new DataAccess())
            {
                // ToList enumerates the rows while the DataAccess is still open, before the using
                // block disposes it.
                return dataAccess.GetList<T>(withChildren).ToList();
            }
        }
        /// <summary>
        /// Looks up the existing row by the model's primary key: a stored row is updated, a new one
        /// inserted. A failed write throws to the caller.
        /// </summary>
        public T InsertOrUpdate<T>(T model) where T : class
        {
            try
            {
                using (var dataAccess = new DataAccess())
                {
                    // Reflection takes the first public property marked PrimaryKey, inherited
                    // attributes included, and reads its value; First throws if T has no such
                    // property. For CatalogoDeFalla, for example, the key is its int Id.
                    var key = typeof(T).GetProperties().First(p => p.IsDefined(typeof(SQLite.Net.Attributes.PrimaryKeyAttribute), true)).GetValue(model);
                    // Children are not loaded here, because the lookup only decides between Update
                    // and Insert.
                    var oldmodel = dataAccess.FindWithChildren<T>(key, false);
                    if (oldmodel != null)
                    {
                        dataAccess.Update(model);
                    }
                    else
                    {
                        dataAccess.Insert(model);
                    }
                    return model;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                throw;
            }
        }
        /// <summary>
        /// Parameters bind in order to the ? placeholders in the SQL, as in the TareaPendiente
        /// query of the start-task sync.
        /// </summary>
        public List<T> Query<T>(string query, params object[] parametros) where T : class
        {
            using (var dataAcces = new DataAccess())
            {
                return dataAcces.Query<T>(query, parametros).ToList();
            }
        }
        /// <summary>
        /// Each item is written through InsertOrUpdate, which opens its own DataAccess. The outer
        /// instance is never used for the writes, and a failing item stops the rest of the list.
        /// </summary>
        public void Save<T>(List<T> list) where T : class
        {
            using (var dataAccess = new DataAccess())
            {
                foreach (var fase in list)
                {
                    InsertOrUpdate(fase);
                }
            }
        }
    }
}
