// Stand-in for the Windows OLE DB provider: the System.Data.OleDb classes that the code calls,
// handing on to SQLite (Microsoft.Data.Sqlite). The Data Source of an OLE DB connection string
// names the SQLite file, which must exist.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Integer = 3,
        Date = 7
    }

    public sealed class OleDbConnection
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            var oleDb = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = (string)oleDb["Data Source"],
                Mode = SqliteOpenMode.ReadWrite
            }.ToString());
        }

        public void Open()
        {
            Sqlite.Open();
        }

        public void Close()
        {
            Sqlite.Close();
        }
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, OleDbType dataType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>
    /// OLE DB binds parameters by position, in the order they are added; their names don't count.
    /// </summary>
    public sealed class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public OleDbParameter Add(OleDbParameter parameter)
        {
            Values.Add(parameter.Value);
            return parameter;
        }

        public void AddWithValue(string name, object value)
        {
            Values.Add(value);
        }
    }

    public sealed class OleDbCommand
    {
        private readonly string commandText;
        private readonly OleDbConnection connection;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
        }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(ToSqlite().ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return ToSqlite().ExecuteNonQuery();
        }

        /// <summary>
        /// Numbers the ? placeholders in order, @p1, @p2..., and binds the values added to them.
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            SqliteCommand command = connection.Sqlite.CreateCommand();
            var text = new StringBuilder();
            int count = 0;
            foreach (char c in commandText)
            {
                if (c == '?')
                    text.Append("@p").Append(++count);
                else
                    text.Append(c);
            }
            command.CommandText = text.ToString();
            for (int i = 0; i < Parameters.Values.Count; i++)
                command.Parameters.AddWithValue("@p" + (i + 1), Parameters.Values[i] ?? DBNull.Value);
            return command;
        }
    }

    /// <summary>
    /// Gives each value as the type that OLE DB gives for its column's declared type: INTEGER as
    /// Int32, BOOLEAN as Boolean, DATETIME as DateTime, text as String.
    /// </summary>
    public sealed class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool HasRows
        {
            get { return reader.HasRows; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public object this[int ordinal]
        {
            get
            {
                if (reader.IsDBNull(ordinal))
                    return DBNull.Value;
                switch (reader.GetDataTypeName(ordinal).ToUpperInvariant())
                {
                    case "INTEGER":
                        return reader.GetInt32(ordinal);
                    case "BOOLEAN":
                        return reader.GetBoolean(ordinal);
                    case "DATETIME":
                        return reader.GetDateTime(ordinal);
                    default:
                        return reader.GetValue(ordinal);
                }
            }
        }

        public object this[string name]
        {
            get { return this[reader.GetOrdinal(name)]; }
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
