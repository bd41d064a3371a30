// Stand-in for the Oracle.ManagedDataAccess.Client classes that SemantikosServices uses, on Microsoft.Data.Sqlite:
// the SQLite file that the connection string names is attached as schema STK, and Oracle's NVL and TO_CHAR are
// registered as functions, so the Semantikos query runs unchanged.
using System;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        private readonly string _file;
        internal SqliteConnection Connection { get; } = new SqliteConnection("Data Source=:memory:");

        public OracleConnection(string connectionString)
        {
            _file = new SqliteConnectionStringBuilder(connectionString).DataSource;
        }

        public void Open()
        {
            Connection.Open();
            Connection.CreateFunction("NVL", (string value, string otherwise) => value ?? otherwise);
            // Takes a single argument and returns it unchanged, whereas Oracle's TO_CHAR also
            // accepts a format model and formats numbers and dates.
            Connection.CreateFunction("TO_CHAR", (string value) => value);
            using var attach = Connection.CreateCommand();
            attach.CommandText = "ATTACH DATABASE $file AS STK";
            attach.Parameters.AddWithValue("$file", _file);
            attach.ExecuteNonQuery();
        }

        public void Dispose() => Connection.Dispose();
    }

    public sealed class OracleCommand : IDisposable
    {
        private readonly SqliteCommand _command;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            _command = connection.Connection.CreateCommand();
            _command.CommandText = commandText;
        }

        public OracleDataReader ExecuteReader() => new OracleDataReader(_command.ExecuteReader());

        public void Dispose() => _command.Dispose();
    }

    public sealed class OracleDataReader : IDisposable
    {
        private readonly SqliteDataReader _reader;

        internal OracleDataReader(SqliteDataReader reader) => _reader = reader;

        public object this[string name] => _reader[name];

        public bool Read() => _reader.Read();

        public void Dispose() => _reader.Dispose();
    }
}
