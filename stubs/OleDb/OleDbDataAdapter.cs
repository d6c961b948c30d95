// Stand-in for OleDbDataAdapter of the Windows-only System.Data.OleDb package: Fill loads the rows
// that the stand-in OleDbCommand reads from SQLite.
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter
    {
        private OleDbCommand SelectCommand;

        public OleDbDataAdapter(OleDbCommand SelectCommand)
        {
            this.SelectCommand = SelectCommand;
        }

        public int Fill(DataTable DataTable)
        {
            using (SqliteDataReader reader = this.SelectCommand.ExecuteReader())
            {
                DataTable.Load(reader);
            }
            return DataTable.Rows.Count;
        }
    }
}
