// Stand-in for System.Data.SqlClient (MS SQL Server, which can't run here): only the members NorreLix and QuaraTia call.
// Statements go to a SQLite file through Mono.Data.Sqlite, after TSqlToSqlite turns the parts' T-SQL into SQLite's.
// The file is <Data Source>.<Initial Catalog>.db in the folder named by the environment variable SQLSTUB_DIR (default: current folder).
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Unlike SqlClient's SqlException, which has no public constructor and carries Number and
    /// Errors, this one only wraps a SQLite error's message.
    /// </summary>
    internal sealed class SqlException : DbException
    {
        public SqlException(string message, Exception inner) : base(message, inner) { }

        internal static T Run<T>(Func<T> action)
        {
            try { return action(); }
            catch (SqliteException e) { throw new SqlException(e.Message, e); }
        }
    }

    internal class SqlConnection : IDisposable
    {
        internal SqliteConnection Inner;

        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; set; }

        public void Open()
        {
            var cs = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string name = Setting(cs, "Data Source", "Server") + "." + Setting(cs, "Initial Catalog", "Database");
            string file = Path.Combine(Environment.GetEnvironmentVariable("SQLSTUB_DIR") ?? "", Regex.Replace(name, @"[^\w.-]", "_") + ".db");
            Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
            SqlException.Run(() => { Inner.Open(); return 0; });
        }

        static string Setting(DbConnectionStringBuilder cs, string key, string synonym)
        {
            object v;
            return (cs.TryGetValue(key, out v) || cs.TryGetValue(synonym, out v)) ? v.ToString().Trim() : "";
        }

        public SqlCommand CreateCommand() { return new SqlCommand("", this); }
        public void Close() { if (Inner != null) Inner.Close(); }
        public void Dispose() { if (Inner != null) Inner.Dispose(); }
    }

    internal class SqlCommand : IDisposable
    {
        readonly SqliteCommand inner = new SqliteCommand();

        public SqlCommand() { }
        public SqlCommand(string commandText, SqlConnection connection) { CommandText = commandText; Connection = connection; }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        /// <summary>
        /// Kept but never passed to the SQLite command, unlike SqlClient, where it limits how long
        /// a command may run.
        /// </summary>
        public int CommandTimeout { get; set; }
        public SqliteParameterCollection Parameters { get { return inner.Parameters; } }

        SqliteCommand Prepared()
        {
            inner.Connection = Connection.Inner;
            inner.CommandText = TSqlToSqlite.Translate(CommandText);
            return inner;
        }

        public int ExecuteNonQuery()
        {
            return SqlException.Run(() => TSqlToSqlite.BulkInsert(CommandText, Connection.Inner) ?? Prepared().ExecuteNonQuery());
        }

        public SqlDataReader ExecuteReader() { return SqlException.Run(() => new SqlDataReader(Prepared().ExecuteReader())); }

        public object ExecuteScalar()
        {
            return SqlException.Run(() => { using (var r = ExecuteReader()) return r.Read() ? r[0] : null; });
        }

        public void Dispose() { inner.Dispose(); }
    }

    internal class SqlDataReader : IDisposable
    {
        readonly SqliteDataReader inner;

        internal SqlDataReader(SqliteDataReader reader) { inner = reader; }

        public int FieldCount { get { return inner.FieldCount; } }
        public bool Read() { return SqlException.Run(() => inner.Read()); }

        // As from SQL Server: count(*) and other integer expressions (no declared type) come back as int.
        bool IsIntExpression(int i) { return inner.GetDataTypeName(i) == "" && inner.GetFieldType(i) == typeof(long); }

        public object this[int i]
        {
            get
            {
                object v = inner.GetValue(i);
                return v is long && IsIntExpression(i) ? Convert.ToInt32(v) : v;
            }
        }

        internal Type FieldType(int i) { return IsIntExpression(i) ? typeof(int) : inner.GetFieldType(i); }
        internal string Name(int i) { return inner.GetName(i); }

        public SqlString GetSqlString(int i) { return inner.IsDBNull(i) ? SqlString.Null : new SqlString(inner.GetString(i)); }

        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
    }

    internal class SqlDataAdapter
    {
        readonly SqlCommand command;

        public SqlDataAdapter(SqlCommand selectCommand) { command = selectCommand; }

        /// <summary>
        /// Needs the connection already opened and always adds a new table named Table, so a
        /// DataSet that has one throws; SqlClient's Fill opens and closes a closed connection
        /// itself and fills the existing Table.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            var table = new DataTable("Table");
            using (SqlDataReader r = command.ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++) table.Columns.Add(r.Name(i), r.FieldType(i));
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = r[i];
                    table.Rows.Add(row);
                }
            }
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }
    }
}
