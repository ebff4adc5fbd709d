/*
 * Static data access over a single SQLite database file. SetDatabasePath fills the process-wide
 * connectionString, dataProvider and factory, and creates the schema through
 * SqliteSchemaInitializer when the file is missing. Every query or command method afterwards opens
 * its own short-lived connection from that shared state, and connectionString stays null until the
 * path is set, so that setter runs first. Reads go through LoadTable, which copies a DbDataReader
 * into a disconnected DataTable and narrows Int64 columns to Int32 unless a value overflows.
 * Writes take raw SQL, named-parameter tuples, or DataColumn-keyed dictionaries from which the
 * statement text and parameters are built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace BraroVan.Common.AdoNet
{
    public static class Db
    {
        /// <summary>
        /// Invariant provider name used to look up the factory, and also the case that GetIdentity
        /// and Insert(sql, getId) switch on.
        /// </summary>
        public const string ProviderSqlite = "Microsoft.Data.Sqlite";
        /// <summary>
        /// File name that SetDatabasePath appends to whatever directory it receives.
        /// </summary>
        public const string SqliteFileName = "NexiUni.sqlite";

        // The database file the process is currently bound to — full path.
        // Null until SetDatabasePath is called.
        public static string CurrentDbFile { get; private set; }

        /// <summary>
        /// Built only by SetDatabasePath, as "Data Source=" followed by the combined file path, and
        /// assigned to each fresh connection.
        /// </summary>
        private static string connectionString;
        private static string dataProvider = ProviderSqlite;
        /// <summary>
        /// Resolved once at type initialization and stays null if that lookup fails;
        /// SetDatabasePath replaces it only with a non-null factory.
        /// </summary>
        private static DbProviderFactory factory = ResolveFactory(dataProvider);

        public static string DataProvider { get { return dataProvider; } }

        /// <summary>
        /// Wraps DbProviderFactories.GetFactory and turns any lookup exception, such as an
        /// unregistered provider name, into null, so callers can keep the factory they already
        /// hold.
        /// </summary>
        private static DbProviderFactory ResolveFactory(string provider)
        {
            try { return DbProviderFactories.GetFactory(provider); }
            catch { return null; }
        }

        /// <summary>
        /// Write-only property whose value is a directory, not a file: Path.Combine joins it with
        /// SqliteFileName, so a directory named "data" binds data joined with that file name.
        /// </summary>
        public static string SetDatabasePath
        {
            set
            {
                string x = value;
                string y = value;
                // A null directory becomes empty, so Path.Combine returns just the bare file name,
                // which is then resolved against the working directory.
                if (value == null)
                    y = string.Empty;

                string sqliteFile = System.IO.Path.Combine(y, SqliteFileName);

                // Schema creation runs only when a non-empty directory was given and the file does
                // not yet exist. For a null or empty value, the bare file name is bound without
                // creating anything here. Initializer exceptions are swallowed, so the binding
                // below happens either way.
                if (!string.IsNullOrEmpty(x) && !System.IO.File.Exists(sqliteFile))
                {
                    try { SqliteSchemaInitializer.EnsureDatabase(sqliteFile); }
                    catch { }
                }

                dataProvider = ProviderSqlite;
                // If resolution fails, the factory resolved earlier is kept rather than replaced
                // with null.
                DbProviderFactory f = ResolveFactory(ProviderSqlite);
                if (f != null) factory = f;
                connectionString = "Data Source=" + sqliteFile;
                // CurrentDbFile is set after connectionString, so both name the same file once the
                // setter returns.
                CurrentDbFile = sqliteFile;
            }
        }

        // ---------------------------------------------------------------------
        // DataTable loader driven by DbDataReader metadata: DBNull maps to
        // DBNull.Value, and the result is disconnected from the connection.
        // ---------------------------------------------------------------------
        private static DataTable LoadTable(DbCommand cmd)
        {
            var table = new DataTable();
            using (var reader = cmd.ExecuteReader())
            {
                int n = reader.FieldCount;
                var coltypes = new Type[n];
                var fromLong = new bool[n];
                for (int i = 0; i < n; i++)
                {
                    // A null field type falls back to object so the column can still be added.
                    Type t = reader.GetFieldType(i) ?? typeof(object);
                    // Int64 columns are loaded as Int32 and widened to Int64
                    // only when a value does not fit.
                    if (t == typeof(long)) { coltypes[i] = typeof(int); fromLong[i] = true; }
                    else coltypes[i] = t;
                    // Columns are added in reader order, so table column i matches reader ordinal
                    // i; the value loop below and WidenColumnToLong both rely on that index
                    // alignment.
                    table.Columns.Add(reader.GetName(i), coltypes[i]);
                }
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < n; i++)
                    {
                        if (reader.IsDBNull(i)) row[i] = DBNull.Value;
                        else
                        {
                            object val = reader.GetValue(i);
                            // Example: a value of 5 from an Int64 column is stored as int 5, while
                            // 3000000000 exceeds int.MaxValue and triggers widening of the whole
                            // column.
                            if (fromLong[i] && val is long lv)
                            {
                                if (lv >= int.MinValue && lv <= int.MaxValue)
                                    row[i] = (int)lv;
                                else
                                {
                                    // widen column in place
                                    WidenColumnToLong(table, i);
                                    coltypes[i] = typeof(long);
                                    // Clearing the flag sends every later value in this column
                                    // through the plain assignment branch, storing longs directly.
                                    fromLong[i] = false;
                                    row[i] = lv;
                                }
                            }
                            else row[i] = val;
                        }
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// A DataTable column's DataType cannot be changed once the table holds data, so the Int32
        /// column is rebuilt as Int64 with the same name, ordinal and AllowDBNull setting, and the
        /// existing rows' values are carried across.
        /// </summary>
        private static void WidenColumnToLong(DataTable dt, int colIdx)
        {
            var col = dt.Columns[colIdx];
            string name = col.ColumnName;
            int ord = col.Ordinal;
            bool allowNull = col.AllowDBNull;
            var saved = new object[dt.Rows.Count];
            for (int r = 0; r < dt.Rows.Count; r++)
                saved[r] = dt.Rows[r][col] is DBNull ? (object)DBNull.Value : (long)(int)dt.Rows[r][col];
            dt.Columns.Remove(col);
            var newCol = new DataColumn(name, typeof(long)) { AllowDBNull = allowNull };
            dt.Columns.Add(newCol);
            // Add appends at the end, so SetOrdinal moves the new column back to its old position
            // and keeps index-based access in LoadTable aligned.
            newCol.SetOrdinal(ord);
            for (int r = 0; r < dt.Rows.Count; r++) dt.Rows[r][newCol] = saved[r];
        }

        /// <summary>
        /// Runs the SQL text unchanged and returns ExecuteNonQuery's affected-row count; exceptions
        /// propagate to the caller.
        /// </summary>
        public static int Update(string sql)
        {
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    command.Connection = conn;
                    command.CommandText = sql;
                    conn.Open();
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Parameterised INSERT/UPDATE/DELETE. @named tokens see literal values;
        /// this is the intended path for any SQL containing user-typed text.
        /// </summary>
        public static int ExecuteNonQuery(string sql, params (string Name, object Value)[] ps)
        {
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var cmd = factory.CreateCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = sql;
                    // Callers pass parameter names without the @ prefix; AddNamedParameters adds
                    // it.
                    AddNamedParameters(cmd, ps);
                    conn.Open();
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Parameterised SELECT. Returns null on exception (matching legacy
        /// GetDataTable signature so callers keep their null-checks).
        /// </summary>
        public static DataTable GetDataTable(string sql, params (string Name, object Value)[] ps)
        {
            // Any failure while opening, executing or reading yields null rather than a partial
            // table; no rows yields an empty table.
            try
            {
                using (var conn = factory.CreateConnection())
                {
                    conn.ConnectionString = connectionString;
                    using (var cmd = factory.CreateCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = sql;
                        AddNamedParameters(cmd, ps);
                        conn.Open();
                        return LoadTable(cmd);
                    }
                }
            }
            catch { return null; }
        }

        private static void AddNamedParameters(DbCommand command, (string Name, object Value)[] ps)
        {
            if (ps == null) return;
            foreach (var (key, value) in ps)
            {
                var prm = command.CreateParameter();
                prm.ParameterName = "@" + key;
                prm.Value = value ?? DBNull.Value;
                prm.Direction = ParameterDirection.Input;
                command.Parameters.Add(prm);
            }
        }

        /// <summary>
        /// Every dictionary entry is bound as a parameter, but the statement references only @ plus
        /// m_keyname. The dictionary must therefore hold an entry whose column name equals
        /// m_keyname. Returns the first matching row, or null when nothing matches.
        /// </summary>
        public static DataRow SelectById(string m_tablename,
            Dictionary<DataColumn, object> m_value,
            string m_keyname)
        {
            string m_name = "";
            string m_vals = "";
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    foreach (var kv in m_value)
                    {
                        if (m_name != "") { m_name += ","; m_vals += ","; }
                        var pm = command.CreateParameter();
                        pm.ParameterName = "@" + kv.Key.ColumnName;
                        pm.Value = kv.Value;
                        // The DbType comes from the column's CLR type through GetReaderMethod.
                        pm.DbType = GetReaderMethod(kv.Key);
                        command.Parameters.Add(pm);
                    }

                    m_name = "SELECT *  FROM " + m_tablename + " WHERE  " + m_keyname + " = @" + m_keyname;
                    command.Connection = conn;
                    command.CommandText = m_name;
                    conn.Open();
                    var table = LoadTable(command);
                    return table.Rows.Count > 0 ? table.Rows[0] : null;
                }
            }
        }

        /// <summary>
        /// When the factory supplies a data adapter, this fills m_set through it and returns the
        /// adapter, which keeps its undisposed connection and the builder-generated commands for
        /// pushing m_set changes back later. Fill opens and closes the connection itself. Without
        /// an adapter, the result is loaded through LoadTable into m_set and null is returned. Any
        /// exception also returns null.
        /// </summary>
        public static DbDataAdapter GetDataSetUsingAdapterBySql(string m_sql, DataSet m_set)
        {
            try
            {
                var m_adapter = factory.CreateDataAdapter();
                if (m_adapter != null)
                {
                    var m_connection = factory.CreateConnection();
                    m_connection.ConnectionString = connectionString;
                    var command = factory.CreateCommand();
                    command.Connection = m_connection;
                    command.CommandText = m_sql;
                    m_adapter.SelectCommand = command;

                    var commandBuilder = factory.CreateCommandBuilder();
                    if (commandBuilder != null)
                    {
                        commandBuilder.DataAdapter = m_adapter;
                        // The command builder derives these statements from the select's result
                        // schema; when it cannot map them it throws, which lands in the catch and
                        // returns null.
                        m_adapter.DeleteCommand = commandBuilder.GetDeleteCommand();
                        m_adapter.InsertCommand = commandBuilder.GetInsertCommand();
                        m_adapter.UpdateCommand = commandBuilder.GetUpdateCommand();
                    }
                    m_adapter.Fill(m_set);
                    return m_adapter;
                }
                else
                {
                    using (var conn = factory.CreateConnection())
                    {
                        conn.ConnectionString = connectionString;
                        using (var command = factory.CreateCommand())
                        {
                            command.Connection = conn;
                            command.CommandText = m_sql;
                            conn.Open();
                            var table = LoadTable(command);
                            m_set.Tables.Add(table);
                        }
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Update with the specified table name, parameters and keyName
        /// </summary>
        /// <param name="m_tablename">tablename</param>
        /// <param name="m_value">Dictionary include the key (columns) with valuse (value)</param>
        /// <param name="m_keyname">keyname (columns KeyName)</param>
        public static int Update(string m_tablename, Dictionary<DataColumn, object> m_value, string m_keyname)
        {
            // Builds an UPDATE from the dictionary. Example: entries Id=3 and Name="a" with key Id
            // give "UPDATE T SET Name=@Name WHERE Id=@Id".
            string m_name = "";
            string m_vals = "";
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    foreach (var kv in m_value)
                    {
                        // The key column is left out of the SET list and gets no comma, but it is
                        // still bound as a parameter below so the WHERE clause can use it.
                        if (m_name != "" && kv.Key.ColumnName != m_keyname) { m_name += ","; m_vals += ","; }
                        if (kv.Key.ColumnName != m_keyname) m_name += kv.Key.ColumnName + "=@" + kv.Key.ColumnName;

                        DbParameter param = command.CreateParameter();
                        param.ParameterName = "@" + kv.Key.ColumnName;
                        // DateTime values are re-parsed from their string form, so they must be
                        // non-null and parseable under the current culture.
                        if (kv.Key.DataType == typeof(System.DateTime))
                            param.Value = System.DateTime.Parse(kv.Value.ToString());
                        else
                            param.Value = kv.Value;

                        param.DbType = GetReaderMethod(kv.Key);

                        command.Parameters.Add(param);
                    }

                    m_name = "UPDATE " + m_tablename + " SET " + m_name + " WHERE " + m_keyname + "=@" + m_keyname;
                    command.Connection = conn;
                    command.CommandText = m_name;
                    // An open or execution failure returns 0, the same result as an update that
                    // matched no rows.
                    try
                    {
                        conn.Open();
                        return command.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Compared with the other dictionary Insert, values go through GetColumnParameterValue, so
        /// strings are trimmed and empty strings become NULL, and no DbType is set. Returns the
        /// affected-row count, the new id when getid is true, or -1 when execution throws.
        /// </summary>
        public static int InsertBySql(string m_tablename,
            Dictionary<DataColumn, object> m_value,
            bool getid)
        {
            string m_name = "";
            string m_vals = "";
            int m_rt = -1;
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    foreach (var kv in m_value)
                    {
                        // Example: entries A and B build "A ,B" and "@A ,@B", giving "INSERT INTO
                        // T ( A ,B ) VALUES ( @A ,@B ) ".
                        if (m_name != "") { m_name += " ,"; m_vals += " ,"; }
                        m_name += kv.Key.ColumnName;
                        m_vals += "@" + kv.Key.ColumnName;

                        DbParameter param = command.CreateParameter();
                        param.ParameterName = "@" + kv.Key.ColumnName;
                        param.Value = GetColumnParameterValue(kv.Key, kv.Value);
                        param.Direction = ParameterDirection.Input;
                        command.Parameters.Add(param);
                    }

                    m_name = "INSERT INTO " + m_tablename + " ( " + m_name + " ) VALUES ( " + m_vals + " ) ";
                    command.Connection = conn;
                    command.CommandText = m_name;
                    conn.Open();
                    // Only execution is guarded: if the insert succeeds but the identity query
                    // fails, the row count already stored in m_rt is returned instead of an id.
                    try
                    {
                        m_rt = command.ExecuteNonQuery();
                        // The identity query reuses this command on the still-open connection,
                        // which last_insert_rowid needs because SQLite tracks it per connection.
                        if (getid) { m_rt = GetIdentity(command); }
                    }
                    catch (Exception)
                    {
                    }

                    return m_rt;
                }
            }
        }

        /// <summary>
        /// Builds the same statement shape as InsertBySql, but values keep their whitespace, empty
        /// strings are stored as given, and each parameter also gets a SourceColumn and a DbType
        /// from GetReaderMethod.
        /// </summary>
        public static int Insert(string m_tablename,
            Dictionary<DataColumn, object> m_value,
            bool getid)
        {
            string m_name = "";
            string m_vals = "";
            int m_rt = -1;
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    foreach (var kv in m_value)
                    {
                        if (m_name != "") { m_name += " ,"; m_vals += " ,"; }
                        m_name += kv.Key.ColumnName;
                        m_vals += "@" + kv.Key.ColumnName;

                        DbParameter param = command.CreateParameter();
                        param.ParameterName = "@" + kv.Key.ColumnName;
                        // Null or DBNull DateTime values skip parsing and bind as NULL.
                        if (kv.Key.DataType == typeof(System.DateTime) && kv.Value != null && !(kv.Value is DBNull))
                            param.Value = System.DateTime.Parse(kv.Value.ToString());
                        else
                            param.Value = kv.Value ?? DBNull.Value;
                        param.Direction = ParameterDirection.Input;
                        param.SourceColumn = kv.Key.ColumnName;
                        param.DbType = GetReaderMethod(kv.Key);

                        command.Parameters.Add(param);
                    }
                    m_name = "INSERT INTO " + m_tablename + " ( " + m_name + " ) VALUES ( " + m_vals + " ) ";
                    command.Connection = conn;
                    command.CommandText = m_name;
                    conn.Open();
                    try
                    {
                        m_rt = command.ExecuteNonQuery();
                        if (getid) { m_rt = GetIdentity(command); }
                    }
                    catch (Exception)
                    {
                    }

                    return m_rt;
                }
            }
        }

        /// <summary>
        /// Maps a column's CLR type to a DbType by exact type match; long, float, byte[] and any
        /// unlisted type return String. Example: an int column yields Int32, and a long column
        /// yields String.
        /// </summary>
        public static DbType GetReaderMethod(DataColumn column)
        {
            if (column.DataType == typeof(byte))
                return DbType.Byte;
            if (column.DataType == typeof(short))
                return DbType.Int16;
            if (column.DataType == typeof(int))
                return DbType.Int32;
            if (column.DataType == typeof(double))
                return DbType.Double;
            if (column.DataType == typeof(bool))
                return DbType.Boolean;
            if (column.DataType == typeof(System.Guid))
                return DbType.Guid;
            if (column.DataType == typeof(decimal))
                return DbType.VarNumeric;
            if (column.DataType == typeof(System.DateTime))
                return DbType.DateTime;
            return DbType.String;
        }

        /// <summary>
        /// Renders a value as SQL literal text. Dates are parsed and reduced to the current
        /// culture's short date string, then quoted by Escape; strings are quoted by Escape; any
        /// other type uses ToString without quotes.
        /// </summary>
        public static string GetColumnStringValue(DataColumn column, object m_val)
        {
            if (column.DataType == typeof(System.DateTime))
                return Escape(System.DateTime.Parse(m_val.ToString()).ToShortDateString());
            else if (column.DataType == typeof(string))
                return Escape(m_val.ToString());
            else
                return m_val.ToString();
        }

        /// <summary>
        /// Example: for a string column, "  abc " binds "abc", while "" or null binds NULL. A
        /// DateTime column passes a DateTime through unchanged and parses anything else from its
        /// string form. Other columns pass the value through, with null becoming DBNull.
        /// </summary>
        private static object GetColumnParameterValue(DataColumn column, object m_val)
        {
            if (column.DataType == typeof(System.DateTime))
                return m_val == null || m_val is DBNull ? (object)DBNull.Value : (m_val is System.DateTime ? m_val : System.DateTime.Parse(m_val.ToString()));
            if (column.DataType == typeof(string))
            {
                string s = m_val?.ToString();
                return String.IsNullOrEmpty(s) ? (object)DBNull.Value : s.Trim();
            }
            return m_val ?? DBNull.Value;
        }

        private static int GetIdentity(DbCommand command)
        {
            string text;

            // Any provider name other than SqlClient uses last_insert_rowid.
            switch (dataProvider)
            {
                case ProviderSqlite:
                    text = "SELECT last_insert_rowid()";
                    break;
                case "System.Data.SqlClient":
                    text = "SELECT SCOPE_IDENTITY()";
                    break;
                default:
                    text = "SELECT last_insert_rowid()";
                    break;
            }
            command.CommandText = text;
            // The scalar is parsed through its string form into int, so an id above int.MaxValue
            // throws, and the dictionary inserts catch that.
            return int.Parse(command.ExecuteScalar().ToString());
        }

        /// <summary>
        /// Insert a record and if getId is true,get the last id
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="getId">getId</param>
        public static int Insert(string sql, bool getId)
        {
            // Runs the statement and, when getId is true, queries the new id using the same switch
            // as GetIdentity. Exceptions are not caught here. The ExecuteNonQuery row count is
            // discarded, so the result is -1 unless getId is true.
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    command.Connection = conn;
                    command.CommandText = sql;
                    conn.Open();
                    command.ExecuteNonQuery();

                    int m_rt = -1;
                    if (getId)
                    {
                        string text;

                        switch (dataProvider)
                        {
                            case ProviderSqlite:
                                text = "SELECT last_insert_rowid()";
                                break;
                            case "System.Data.SqlClient":
                                text = "SELECT SCOPE_IDENTITY()";
                                break;
                            default:
                                text = "SELECT last_insert_rowid()";
                                break;
                        }
                        command.CommandText = text;
                        Object rt = command.ExecuteScalar();
                        m_rt = int.Parse(rt.ToString());
                    }
                    return m_rt;
                }
            }
        }

        /// <summary>
        /// Insert a record by sql execute
        /// </summary>
        /// <param name="sql">sql</param>
        public static void Insert(string sql)
        {
            Insert(sql, false);
        }

        /// <summary>
        /// Get data with sql
        /// </summary>
        /// <param name="sql">sql</param>
        public static DataSet GetDataSet(string sql)
        {
            // Unlike GetDataTable, exceptions propagate; the returned set always holds exactly one
            // table.
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    command.Connection = conn;
                    command.CommandType = CommandType.Text;
                    command.CommandText = sql;
                    conn.Open();
                    DataSet set = new DataSet();
                    set.Tables.Add(LoadTable(command));
                    return set;
                }
            }
        }

        /// <summary>
        /// Get a datatable
        /// </summary>
        /// <param name="sql">execute sql</param>
        /// <param name="m_value">Dictionary params</param>
        public static DataTable GetDataTable(string sql, Dictionary<DataColumn, object> m_value)
        {
            // Parameters are built the same way as in the dictionary Update, so DateTime entries
            // must hold parseable non-null values; any failure returns null.
            try
            {
                using (var conn = factory.CreateConnection())
                {
                    conn.ConnectionString = connectionString;
                    using (var command = factory.CreateCommand())
                    {
                        command.Connection = conn;
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql;
                        foreach (var kv in m_value)
                        {
                            DbParameter param = command.CreateParameter();
                            param.ParameterName = "@" + kv.Key.ColumnName;
                            if (kv.Key.DataType == typeof(System.DateTime))
                                param.Value = System.DateTime.Parse(kv.Value.ToString());
                            else
                                param.Value = kv.Value;
                            param.Direction = ParameterDirection.Input;
                            param.SourceColumn = kv.Key.ColumnName;
                            param.DbType = GetReaderMethod(kv.Key);

                            command.Parameters.Add(param);
                        }
                        conn.Open();
                        return LoadTable(command);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get datatable with sql
        /// </summary>
        /// <param name="sql">sql</param>
        public static DataTable GetDataTable(string sql)
        {
            // Null signals a failure, and an empty table signals no rows.
            try
            {
                using (var conn = factory.CreateConnection())
                {
                    conn.ConnectionString = connectionString;
                    using (var command = factory.CreateCommand())
                    {
                        command.Connection = conn;
                        command.CommandType = CommandType.Text;
                        command.CommandText = sql;
                        conn.Open();
                        return LoadTable(command);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get datarow with sql
        /// </summary>
        /// <param name="sql">sql</param>
        public static DataRow GetDataRow(string sql)
        {
            // Returns null both when the query fails and when it returns no rows.
            DataRow row = null;
            DataTable dt = GetDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                row = dt.Rows[0];
            }
            return row;
        }

        /// <summary>
        /// Get scalar
        /// </summary>
        /// <param name="sql">sql</param>
        public static object GetScalar(string sql)
        {
            // Returns ExecuteScalar's result unchanged: the first column of the first row, null
            // when there are no rows, and DBNull for a SQL NULL.
            using (var conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                using (var command = factory.CreateCommand())
                {
                    command.Connection = conn;
                    command.CommandText = sql;
                    conn.Open();
                    return command.ExecuteScalar();
                }
            }
        }

        public static string Escape(string s)
        {
            // Example: " O'Neil " becomes 'O''Neil', null or empty becomes the unquoted keyword
            // NULL, and whitespace-only input becomes ''.
            return String.IsNullOrEmpty(s) ? "NULL" : "'" + s.Trim().Replace("'", "''") + "'";
        }

        public static string GetString(Object rc)
        {
            try
            {
                // DBNull becomes an empty string; a null argument makes ToString throw, which the
                // catch also turns into an empty string.
                if (rc == System.DBNull.Value) return "";
                else
                    return rc.ToString();
            }
            catch
            {
                return "";
            }
        }

        //Escape with maxlength
        public static string Escape(string s,int maxLength)
        {
            // Null or empty input returns the unquoted keyword NULL; other input is trimmed and
            // has its quotes doubled, as in Escape(string).
            if (String.IsNullOrEmpty(s)) return "NULL";

            //must fix length
            s = s.Trim();
            if(s.Length > maxLength)
            {
                s = s.Substring(0, maxLength - 1);
            }

            return "'" + s.Trim().Replace("'", "''") + "'";
        }
    }
}
