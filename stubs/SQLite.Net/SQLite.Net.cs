// Stand-in for SQLite.Net-PCL (SQLite.Net, SQLite.Net.Attributes, SQLite.Net.Interop), with the
// members the app calls. Rows are kept in a real SQLite file through Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using SQLite.Net.Attributes;
using SQLite.Net.Interop;

namespace SQLite.Net.Interop
{
    /// <summary>The platform's SQLite library.</summary>
    public interface ISQLitePlatform { }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform { }
}

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Property)] public class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class AutoIncrementAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class UniqueAttribute : Attribute { }
    /// <summary>The property is not a column.</summary>
    [AttributeUsage(AttributeTargets.Property)] public class IgnoreAttribute : Attribute { }
}

namespace SQLite.Net
{
    public class SQLiteException : Exception
    {
        public SQLiteException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>How a class maps to its table: one column per public read-write property that is not ignored.</summary>
    public class TableMapping
    {
        public class Column
        {
            public Column(PropertyInfo property)
            {
                Property = property;
                IsPK = property.GetCustomAttribute<PrimaryKeyAttribute>() != null;
                IsAutoInc = property.GetCustomAttribute<AutoIncrementAttribute>() != null;
                IsUnique = property.GetCustomAttribute<UniqueAttribute>() != null;
            }
            public PropertyInfo Property { get; }
            public string Name => Property.Name;
            public bool IsPK { get; }
            public bool IsAutoInc { get; }
            public bool IsUnique { get; }

            public string SqlType
            {
                get
                {
                    var t = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
                    if (t == typeof(string)) return "varchar";
                    if (t == typeof(double) || t == typeof(float) || t == typeof(decimal)) return "float";
                    if (t == typeof(byte[])) return "blob";
                    if (t == typeof(bool) || t.IsEnum || t == typeof(DateTime) || t.IsPrimitive) return "integer";
                    throw new NotSupportedException("Don't know about " + t);
                }
            }

            public object GetValue(object obj) => ToDb(Property.GetValue(obj));

            public void SetValue(object obj, object dbValue) => Property.SetValue(obj, FromDb(dbValue, Property.PropertyType));
        }

        static readonly Dictionary<Type, TableMapping> cache = new Dictionary<Type, TableMapping>();

        TableMapping(Type type)
        {
            MappedType = type;
            // The table is always named after the class, whereas SQLite.Net also honours a Table
            // attribute on the class.
            TableName = type.Name;
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Where(p => !p.GetCustomAttributes().Any(a => a is IgnoreAttribute))
                .Select(p => new Column(p)).ToArray();
            PK = Columns.FirstOrDefault(c => c.IsPK);
        }

        public static TableMapping For(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out var map)) cache[type] = map = new TableMapping(type);
                return map;
            }
        }

        public Type MappedType { get; }
        public string TableName { get; }
        public Column[] Columns { get; }
        public Column PK { get; }

        public Column FindColumn(string name) => Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        internal static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DateTime d: return d.Ticks;
                case bool b: return b ? 1L : 0L;
                case Enum e: return Convert.ToInt64(e);
                default: return value;
            }
        }

        internal static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(DateTime)) return new DateTime(Convert.ToInt64(value));
            if (t == typeof(bool)) return Convert.ToInt64(value) != 0;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value));
            if (t == typeof(byte[])) return (byte[])value;
            if (t == typeof(string)) return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>All rows of one table, read when enumerated.</summary>
    public class TableQuery<T> : IEnumerable<T> where T : class
    {
        readonly SQLiteConnection connection;
        internal TableQuery(SQLiteConnection connection) { this.connection = connection; }

        public IEnumerator<T> GetEnumerator()
        {
            var map = connection.GetMapping(typeof(T));
            // The whole table is read on each enumeration, and LINQ operators over it then run in
            // memory, whereas SQLite.Net's TableQuery turns Where and OrderBy into SQL.
            return connection.Query(map, "select * from \"" + map.TableName + "\"").Cast<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SQLiteConnection : IDisposable
    {
        readonly SqliteConnection connection;

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true)
        {
            // The platform argument is ignored and storeDateTimeAsTicks has no effect: DateTime is
            // always written as ticks through ToDb, while SQLite.Net stores it as text when the
            // flag is false.
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath, Pooling = false }.ToString());
            connection.Open();
        }

        public TableMapping GetMapping(Type type) => TableMapping.For(type);

        /// <summary>Creates the table, or adds the columns it lacks; rows already there stay.</summary>
        public int CreateTable<T>()
        {
            var map = GetMapping(typeof(T));
            var defs = map.Columns.Select(c => "\"" + c.Name + "\" " + c.SqlType
                + (c.IsPK ? " primary key" : "") + (c.IsAutoInc ? " autoincrement" : "")
                + (c.IsPK ? " not null" : "") + (c.IsUnique && !c.IsPK ? " unique" : ""));
            Execute("create table if not exists \"" + map.TableName + "\" (" + string.Join(", ", defs) + ")");
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = Command("pragma table_info(\"" + map.TableName + "\")"))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) existing.Add(reader.GetString(1));
            foreach (var c in map.Columns.Where(c => !existing.Contains(c.Name)))
                Execute("alter table \"" + map.TableName + "\" add column \"" + c.Name + "\" " + c.SqlType);
            return 0;
        }

        public int DropTable<T>() => Execute("drop table if exists \"" + GetMapping(typeof(T)).TableName + "\"");

        public TableQuery<T> Table<T>() where T : class => new TableQuery<T>(this);

        /// <summary>Inserts the row; an AutoIncrement key is left to SQLite and written back to the object.</summary>
        public int Insert(object obj)
        {
            if (obj == null) return 0;
            var map = GetMapping(obj.GetType());
            var cols = map.Columns.Where(c => !c.IsAutoInc).ToArray();
            var sql = cols.Length == 0
                ? "insert into \"" + map.TableName + "\" default values"
                : "insert into \"" + map.TableName + "\" (" + string.Join(", ", cols.Select(c => "\"" + c.Name + "\""))
                  + ") values (" + string.Join(", ", cols.Select(c => "?")) + ")";
            var count = Execute(sql, cols.Select(c => c.GetValue(obj)).ToArray());
            if (map.PK != null && map.PK.IsAutoInc)
                using (var cmd = Command("select last_insert_rowid()"))
                    map.PK.SetValue(obj, cmd.ExecuteScalar());
            return count;
        }

        /// <summary>Updates the row that has the object's primary key.</summary>
        public int Update(object obj)
        {
            if (obj == null) return 0;
            var map = GetMapping(obj.GetType());
            if (map.PK == null) throw new NotSupportedException("Cannot update " + map.TableName + ": it has no PK");
            var cols = map.Columns.Where(c => !c.IsPK).ToArray();
            if (cols.Length == 0) return 0;
            var sql = "update \"" + map.TableName + "\" set " + string.Join(", ", cols.Select(c => "\"" + c.Name + "\" = ?"))
                + " where \"" + map.PK.Name + "\" = ?";
            return Execute(sql, cols.Select(c => c.GetValue(obj)).Append(map.PK.GetValue(obj)).ToArray());
        }

        public int Delete(object obj)
        {
            var map = GetMapping(obj.GetType());
            if (map.PK == null) throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");
            return Execute("delete from \"" + map.TableName + "\" where \"" + map.PK.Name + "\" = ?", map.PK.GetValue(obj));
        }

        public object Find(object pk, TableMapping map) =>
            Query(map, "select * from \"" + map.TableName + "\" where \"" + map.PK.Name + "\" = ?", pk).FirstOrDefault();

        public T Find<T>(object pk) where T : class => (T)Find(pk, GetMapping(typeof(T)));

        /// <summary>Like Find, but throws when no row has that key.</summary>
        public T Get<T>(object pk) where T : class =>
            Find<T>(pk) ?? throw new InvalidOperationException("Sequence contains no elements");

        public List<T> Query<T>(string query, params object[] args) where T : class =>
            Query(GetMapping(typeof(T)), query, args).Cast<T>().ToList();

        /// <summary>Runs the SQL with ? placeholders bound in order; each result row becomes an object of the mapped type.</summary>
        public List<object> Query(TableMapping map, string query, params object[] args)
        {
            var result = new List<object>();
            using (var cmd = Command(query, args))
            using (var reader = Run(cmd, c => c.ExecuteReader()))
            {
                while (reader.Read())
                {
                    var obj = Activator.CreateInstance(map.MappedType);
                    for (int i = 0; i < reader.FieldCount; i++)
                        map.FindColumn(reader.GetName(i))?.SetValue(obj, reader.GetValue(i));
                    result.Add(obj);
                }
            }
            return result;
        }

        public int Execute(string query, params object[] args)
        {
            using (var cmd = Command(query, args))
                return Run(cmd, c => c.ExecuteNonQuery());
        }

        SqliteCommand Command(string sql, params object[] args)
        {
            var cmd = connection.CreateCommand();
            var parts = sql.Split('?');
            var text = new System.Text.StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                text.Append("$p").Append(i).Append(parts[i]);
                cmd.Parameters.AddWithValue("$p" + i, args != null && i - 1 < args.Length ? TableMapping.ToDb(args[i - 1]) : DBNull.Value);
            }
            cmd.CommandText = text.ToString();
            return cmd;
        }

        static TResult Run<TResult>(SqliteCommand cmd, Func<SqliteCommand, TResult> run)
        {
            try { return run(cmd); }
            catch (SqliteException ex) { throw new SQLiteException(ex.Message, ex); }
        }

        public void Dispose() => connection.Dispose();
    }
}
