// Replacement for the Access database engine's OLE DB provider (System.Data.OleDb over ACE), which
// Mono does not implement. The classes sit in the global namespace, where C# name lookup finds them
// before the types that `using System.Data.OleDb;` imports, take the ACE connection string, and hand
// the work on to SQLite through Mono.Data.Sqlite. SQLite binds the SQL's "?" markers by position.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

public class OleDbException : DbException
{
    public OleDbException(string message) : base(message) { }
}

public class OleDbConnection : IDisposable
{
    private readonly string path;

    internal SqliteConnection Connection { get; private set; }

    /// <summary>
    /// Takes the file after "Data Source =" in an ACE connection string
    /// </summary>
    public OleDbConnection(string connectionString)
    {
        string source = connectionString.Split(';').Select(part => part.Split(new[] { '=' }, 2))
            .First(pair => pair[0].Trim() == "Data Source")[1];
        path = source.Trim().Replace('\\', '/');
        Connection = new SqliteConnection("Data Source=" + path + ";Version=3");
    }

    public ConnectionState State { get { return Connection.State; } }

    public void Open()
    {
        if (!File.Exists(path))
            throw new OleDbException("Could not find file '" + path + "'.");
        Connection.Open();
    }

    public void Close() { Connection.Close(); }

    public void Dispose() { Connection.Dispose(); }
}

public class OleDbDataAdapter
{
    internal SqliteDataAdapter Adapter { get; private set; }

    public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
    {
        Adapter = new SqliteDataAdapter(new SqliteCommand(selectCommandText, selectConnection.Connection));
    }

    public SqliteCommand SelectCommand { get { return Adapter.SelectCommand; } }

    public int Fill(DataSet dataSet) { return Adapter.Fill(dataSet); }

    public int Update(DataTable dataTable) { return Adapter.Update(dataTable); }
}

/// <summary>
/// Generates the adapter's INSERT, UPDATE and DELETE from its select (the table needs a primary key)
/// </summary>
public class OleDbCommandBuilder
{
    private readonly SqliteCommandBuilder builder;

    public OleDbCommandBuilder(OleDbDataAdapter adapter) { builder = new SqliteCommandBuilder(adapter.Adapter); }
}
