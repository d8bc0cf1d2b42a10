// Stand-in for SQLiteNetExtensions, with the members the app calls: one-to-one and one-to-many
// relations read, linked and cascade-deleted through foreign keys on the SQLite.Net stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite.Net;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation { None = 0, CascadeRead = 1, CascadeInsert = 2, CascadeDelete = 4, All = 7 }

    /// <summary>A relation is not a column of its own table.</summary>
    public abstract class RelationshipAttribute : SQLite.Net.Attributes.IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)] public class OneToManyAttribute : RelationshipAttribute { }
    [AttributeUsage(AttributeTargets.Property)] public class OneToOneAttribute : RelationshipAttribute { }

    /// <summary>The property holds the key of a row of ForeignType.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType) { ForeignType = foreignType; }
        public Type ForeignType { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The filter runs in memory over every row of the table in this stub, while
        /// SQLiteNetExtensions takes an expression and applies it in the query.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Func<T, bool> filter = null, bool recursive = false) where T : class
        {
            var rows = conn.Table<T>().ToList();
            if (filter != null) rows = rows.Where(filter).ToList();
            foreach (var row in rows) Relations.Load(conn, row, recursive, new HashSet<Type>());
            return rows;
        }

        /// <summary>The row with that key and its relations, or null when there is none.</summary>
        public static T FindWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : class
        {
            var row = conn.Find<T>(pk);
            if (row != null) Relations.Load(conn, row, recursive, new HashSet<Type>());
            return row;
        }

        /// <summary>Like FindWithChildren, but throws when no row has that key.</summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : class
        {
            var row = conn.Get<T>(pk);
            Relations.Load(conn, row, recursive, new HashSet<Type>());
            return row;
        }
    }

    public static class WriteOperations
    {
        /// <summary>Updates the row, then writes its key into each related child row (the children must already exist).</summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            var parentMap = conn.GetMapping(element.GetType());
            foreach (var rel in Relations.Of(element.GetType()))
            {
                var own = Relations.OwnForeignKey(element.GetType(), rel.ChildType);
                var value = rel.Property.GetValue(element);
                if (own != null)
                {
                    var childMap = conn.GetMapping(rel.ChildType);
                    own.SetValue(element, value == null ? null : childMap.PK.Property.GetValue(value));
                    continue;
                }
                var fk = Relations.ChildForeignKey(rel.ChildType, element.GetType());
                if (fk == null || value == null) continue;
                var parentKey = parentMap.PK.Property.GetValue(element);
                foreach (var child in Relations.Items(value))
                {
                    fk.SetValue(child, Convert.ChangeType(parentKey, Nullable.GetUnderlyingType(fk.PropertyType) ?? fk.PropertyType));
                    conn.Update(child);
                }
            }
            conn.Update(element);
        }
    }

    public static class DeleteOperations
    {
        /// <summary>Deletes the row; with recursive, its CascadeDelete children are deleted too.</summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                Relations.Load(conn, element, false, new HashSet<Type>());
                foreach (var rel in Relations.Of(element.GetType()).Where(r => r.Attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeDelete)))
                {
                    var value = rel.Property.GetValue(element);
                    if (value != null)
                        foreach (var child in Relations.Items(value).ToList()) conn.Delete(child, true);
                }
            }
            conn.Delete(element);
        }
    }

    static class Relations
    {
        internal sealed class Relation
        {
            public PropertyInfo Property;
            public RelationshipAttribute Attribute;
            public Type ChildType;
            public bool IsList;
        }

        internal static IEnumerable<Relation> Of(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { p, a = p.GetCustomAttribute<RelationshipAttribute>() })
                .Where(x => x.a != null)
                .Select(x =>
                {
                    var isList = x.p.PropertyType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(x.p.PropertyType);
                    if (x.a is OneToManyAttribute && !isList)
                        throw new InvalidOperationException("A one-to-many relation needs a list property: " + type.Name + "." + x.p.Name);
                    return new Relation { Property = x.p, Attribute = x.a, IsList = isList, ChildType = isList ? x.p.PropertyType.GetGenericArguments()[0] : x.p.PropertyType };
                });

        /// <summary>A property of the origin that holds the child's key (one-to-one kept on the origin side).</summary>
        internal static PropertyInfo OwnForeignKey(Type origin, Type child) => ForeignKeyTo(origin, child);

        /// <summary>A property of the child that holds the origin's key.</summary>
        internal static PropertyInfo ChildForeignKey(Type child, Type origin) => ForeignKeyTo(child, origin);

        static PropertyInfo ForeignKeyTo(Type holder, Type target) =>
            holder.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == target);

        internal static IEnumerable<object> Items(object value) =>
            value is IEnumerable list && !(value is string) ? list.Cast<object>() : new[] { value };

        internal static void Load(SQLiteConnection conn, object element, bool recursive, HashSet<Type> path)
        {
            var type = element.GetType();
            path.Add(type);
            var parentMap = conn.GetMapping(type);
            foreach (var rel in Of(type))
            {
                var childMap = conn.GetMapping(rel.ChildType);
                List<object> children;
                var own = OwnForeignKey(type, rel.ChildType);
                if (own != null && !rel.IsList)
                {
                    var key = own.GetValue(element);
                    var found = key == null ? null : conn.Find(key, childMap);
                    children = found == null ? new List<object>() : new List<object> { found };
                }
                else
                {
                    var fk = ChildForeignKey(rel.ChildType, type);
                    if (fk == null || parentMap.PK == null) continue;
                    children = conn.Query(childMap, "select * from \"" + childMap.TableName + "\" where \"" + fk.Name + "\" = ?",
                        parentMap.PK.Property.GetValue(element));
                }
                // With recursive, this stub loads every relation of each child whatever its
                // CascadeOperations, while SQLiteNetExtensions follows only relations marked
                // CascadeRead. Children whose type is already on the path are skipped, so a cycle
                // of types stops.
                if (recursive)
                    foreach (var child in children.Where(c => !path.Contains(c.GetType())))
                        Load(conn, child, true, new HashSet<Type>(path));
                rel.Property.SetValue(element, rel.IsList ? ToList(rel.Property.PropertyType, rel.ChildType, children) : children.FirstOrDefault());
            }
        }

        static object ToList(Type listType, Type itemType, List<object> items)
        {
            var list = (IList)Activator.CreateInstance(listType.IsInterface ? typeof(List<>).MakeGenericType(itemType) : listType);
            foreach (var item in items) list.Add(item);
            return list;
        }
    }
}
