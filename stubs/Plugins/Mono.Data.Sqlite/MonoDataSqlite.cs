// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): written from the game's calls (SQLiteHelper, DataMgr),
// handed on to Microsoft.Data.Sqlite. Connection strings in Mono's form "URI=file:<path>" and in the
// "Data Source=<path>" form are both accepted.
using System;
using System.Data.Common;
using MDS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection
    {
        readonly MDS.SqliteConnection connection;

        public SqliteConnection(string connectionString)
        {
            connection = new MDS.SqliteConnection(Translate(connectionString));
        }

        static string Translate(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Only the path is kept: any other keys in the given string, such as Version or
            // Password, are dropped here, whereas Mono's provider reads them.
            var path = (string)(given.TryGetValue("URI", out var uri) ? uri : given["Data Source"]);
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = path.Substring("file:".Length);
            return new MDS.SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }

        public void Open() => connection.Open();

        public void Close() => connection.Close();

        public SqliteCommand CreateCommand() => new SqliteCommand(connection.CreateCommand());
    }

    public class SqliteCommand
    {
        readonly MDS.SqliteCommand command;

        internal SqliteCommand(MDS.SqliteCommand command) { this.command = command; }

        public string CommandText { get => command.CommandText; set => command.CommandText = value; }

        public SqliteDataReader ExecuteReader() => new SqliteDataReader(command.ExecuteReader());

        public int ExecuteNonQuery() => command.ExecuteNonQuery();

        public void Cancel() => command.Cancel();
    }

    public class SqliteDataReader
    {
        readonly MDS.SqliteDataReader reader;

        internal SqliteDataReader(MDS.SqliteDataReader reader) { this.reader = reader; }

        public bool Read() => reader.Read();

        public void Close() => reader.Close();

        public bool IsDBNull(int i) => reader.IsDBNull(i);

        public int GetInt32(int i) => reader.GetInt32(i);

        public float GetFloat(int i) => reader.GetFloat(i);

        public bool GetBoolean(int i) => reader.GetBoolean(i);

        public string GetString(int i) => reader.GetString(i);
    }
}
