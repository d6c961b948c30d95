/*
 * Keeps card numbers in the Cards table of a Jet database file, each stored Base64-encoded in the
 * Id column and decoded on read. Copy either duplicates a whole source file or turns card numbers
 * into one INSERT per card. GetList reads them all back. Every database call builds the same
 * connection string through GetConnection and opens a fresh connection through ExecuteQuery or
 * ExecuteNoneQuery, which turn any exception into null or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace PRN0N1117
{
    public class Card
    {
        /// <summary>
        /// If Destination does not exist yet, the whole Source file is copied; otherwise every card
        /// read from Source is inserted into Destination. Returns false when the inserts fail.
        /// </summary>
        public static bool Copy(string Destination, string Source)
        {
            if (!System.IO.File.Exists(Destination) && System.IO.File.Exists(Source))
            {
                System.IO.File.Copy(Source, Destination);
                return true;
            }
            else
            {
                // GetList returns null when the query fails or the table is empty, so such a
                // Source yields no inserts. ExecuteNoneQuery then only opens Destination,
                // returning true if that succeeds.
                List<string> list = Card.GetList(Source);
                List<string> commands = new List<string>();
                for (int i = 0; list != null && i < list.Count; i++)
                {
                    // Encoding first keeps the stored text to Base64 characters. A null entry
                    // makes Base64Encode throw internally and yields an empty string.
                    commands.Add("INSERT INTO Cards VALUES ('" + Card.Base64Encode(list[i]) + "')");
                }
                return Card.ExecuteNoneQuery(Destination, commands);
            }
        }

        /// <summary>
        /// Inserts the given card numbers into Destination. A null list inserts nothing. Returns
        /// false when the inserts fail.
        /// </summary>
        public static bool Copy(string Destination, List<string> Cards)
        {
            List<string> list = new List<string>();
            for (int i = 0; Cards != null && i < Cards.Count; i++)
            {
                list.Add("INSERT INTO Cards VALUES ('" + Card.Base64Encode(Cards[i]) + "')");
            }
            return Card.ExecuteNoneQuery(Destination, list);
        }

        public static List<string> GetList(string FileName)
        {
            // Field<string> below needs the Id column to hold text. Rows come back in whatever
            // order the provider gives, as the query has no ORDER BY.
            DataTable dataTable = Card.ExecuteQuery(FileName, "SELECT * FROM Cards");
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    List<string> list = new List<string>();
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        // A stored value that is not valid Base64 decodes to an empty string
                        // instead of failing the whole read.
                        list.Add(Card.Base64Decode(dataTable.Rows[i].Field<string>("Id")));
                    }
                    return list;
                }
            }
            // Null stands for both a failed query and an empty table, so callers cannot tell them
            // apart.
            return null;
        }

        private static string GetConnection(string FileName)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + FileName + ";User ID=Admin;Jet OLEDB:Database Password=DATABASE_PASSWORD";
        }

        /// <summary>
        /// Opens a connection per call, fills a DataTable from CommandText and returns it. An
        /// exception from opening, the command or the fill returns null.
        /// </summary>
        private static DataTable ExecuteQuery(string FileName, string CommandText)
        {
            using (OleDbConnection oleDbConnection = new OleDbConnection(Card.GetConnection(FileName)))
            {
                try
                {
                    DataTable dataTable = null;
                    oleDbConnection.Open();
                    using (OleDbCommand oleDbCommand = new OleDbCommand(CommandText, oleDbConnection))
                    {
                        dataTable = new DataTable();
                        oleDbCommand.CommandType = System.Data.CommandType.Text;
                        new OleDbDataAdapter(oleDbCommand).Fill(dataTable);
                    }
                    return dataTable;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // The using block still disposes a connection that never reached the Open
                    // state, which this check skips.
                    if (oleDbConnection != null)
                    {
                        if (oleDbConnection.State == System.Data.ConnectionState.Open)
                        {
                            oleDbConnection.Close();
                            oleDbConnection.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the commands in order on one connection. The first command that throws ends the
        /// loop and returns false, while commands already run stay applied, as no transaction wraps
        /// them. An empty list only opens and closes the connection.
        /// </summary>
        private static bool ExecuteNoneQuery(string FileName, List<string> Commands)
        {
            using (OleDbConnection oleDbConnection = new OleDbConnection(Card.GetConnection(FileName)))
            {
                try
                {
                    oleDbConnection.Open();
                    for (int i = 0; i < Commands.Count; i++)
                    {
                        using (OleDbCommand oleDbCommand = new OleDbCommand(Commands[i], oleDbConnection))
                        {
                            oleDbCommand.CommandType = System.Data.CommandType.Text;
                            oleDbCommand.CommandText = Commands[i];
                            oleDbCommand.ExecuteNonQuery();
                        }
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (oleDbConnection != null && oleDbConnection.State == System.Data.ConnectionState.Open)
                    {
                        oleDbConnection.Close();
                        oleDbConnection.Dispose();
                    }
                }
            }
        }

        private static string Base64Encode(string Data)
        {
            try
            {
                // Example: "12" becomes UTF-8 bytes 49,50 and then "MTI=". A null Data throws on
                // Data.Length and yields an empty string.
                byte[] array = new byte[Data.Length];
                array = UTF8Encoding.UTF8.GetBytes(Data);
                return Convert.ToBase64String(array);
            }
            catch
            {
            }
            return "";
        }

        private static string Base64Decode(string Data)
        {
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                Decoder decoder = encoding.GetDecoder();
                // Null or non-Base64 input throws here, so the method returns an empty string.
                // "MTI=" decodes back to "12".
                byte[] bytes = Convert.FromBase64String(Data);
                int charCount = decoder.GetCharCount(bytes, 0, bytes.Length);
                char[] array = new char[charCount];
                decoder.GetChars(bytes, 0, bytes.Length, array, 0);
                return new string(array);
            }
            catch
            {
            }
            return "";
        }
    }
}
