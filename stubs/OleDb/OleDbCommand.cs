// Stand-in for OleDbCommand of the Windows-only System.Data.OleDb package: an SQLite command on
// the stand-in OleDbConnection.
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand : SqliteCommand
    {
        public OleDbCommand(string CommandText, OleDbConnection Connection)
            : base(CommandText, Connection)
        {
        }
    }
}
