/*
 * Builds card databases straight through SQLite from the Cards.sql schema and reads them back
 * through the SDK's Load, so tests can seed stored values and check what the SDK sees.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace PRN0N1117.Tests
{
    internal static class Database
    {
        /// <summary>
        /// Makes a card database from src/Cards.sql, holding the given Id values as they are stored.
        /// </summary>
        public static string Create(string Path, params string[] StoredIds)
        {
            // With pooling off, disposing closes the file, so it can be reopened or deleted at
            // once.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // Cards.sql is read relative to the working directory.
                command.CommandText = File.ReadAllText("Cards.sql");
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO Cards VALUES ($id)";
                SqliteParameter id = command.Parameters.Add("$id", SqliteType.Text);
                // One parameter is reused for every row; with no values, nothing is inserted.
                foreach (string stored in StoredIds)
                {
                    id.Value = stored;
                    command.ExecuteNonQuery();
                }
            }
            return Path;
        }

        public static List<string> Load(string Path)
        {
            SDK sdk = new SDK("unused", 9600, 0, Path);
            sdk.Load();
            return sdk.Cards;
        }
    }
}
