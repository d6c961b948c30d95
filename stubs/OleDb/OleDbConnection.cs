// Stand-in for OleDbConnection of the Windows-only System.Data.OleDb package and its Jet provider:
// the file named by the connection string's Data Source is opened as an SQLite database through
// Microsoft.Data.Sqlite, read-write and never created, so a missing file fails to open as under
// Jet. The other keys (Provider, User ID, the Jet password) are not SQLite's and are left out.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : SqliteConnection
    {
        public OleDbConnection(string ConnectionString)
            : base(OleDbConnection.ToSqlite(ConnectionString))
        {
        }

        private static string ToSqlite(string ConnectionString)
        {
            DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
            oleDb.ConnectionString = ConnectionString;
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (string)oleDb["Data Source"];
            sqlite.Mode = SqliteOpenMode.ReadWrite;
            sqlite.Pooling = false;
            return sqlite.ToString();
        }
    }
}
