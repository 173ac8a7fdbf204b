/*
 * Builds the system's database as a uniquely named SQLite file in the temp folder and lets tests
 * run SQL on it and read single values. Each call opens its own unpooled connection, so nothing
 * holds the file open between calls and Dispose can delete it.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace dorraNo.IO.Sphinx.Tests
{
    /// <summary>
    /// The system's database in a new SQLite file, built from the stand-in's schema and sample.
    /// </summary>
    sealed class Site : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "sphinx-" + Guid.NewGuid().ToString("N") + ".db");

        public Site()
        {
            // Schema and sample run as one batch, the sample after the tables it fills.
            Execute(File.ReadAllText("schema.sql") + File.ReadAllText("sample.sql"));
        }

        public string ConnectionString => "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file;

        public void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using var connection = new SqliteConnection("Data Source=" + file + ";Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Name, parameter.Value);
            command.ExecuteNonQuery();
        }

        public long Scalar(string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + file + ";Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            // SQLite returns an integer result as long; a result of any other type fails this
            // cast.
            return (long)command.ExecuteScalar();
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(file);
        }
    }
}
