/*
 * Writes the command-line card numbers into the source database, uploads that into the SDK's
 * database and loads it, then opens relay 1 for every received card until Enter is pressed.
 */
using System;
using System.Collections.Generic;
using PRN0N1117;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- PORT DATABASE SOURCE [CARD ...]
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Fewer than three arguments makes the count negative, and GetRange throws.
            List<string> cards = new List<string>(args).GetRange(3, args.Length - 3);
            Card.Copy(args[2], cards);
            SDK sdk = new SDK(args[0], 9600, 0, args[1]);
            sdk.Upload(args[2]);
            sdk.Load();
            // Cards can be null, as for a missing or empty database.
            Console.WriteLine((sdk.Cards == null ? 0 : sdk.Cards.Count) + " cards loaded");
            sdk.CardReceived += (sender, e) =>
            {
                Console.WriteLine(e.Number);
                sdk.Open(1, 300);
            };
            sdk.Start();
            Console.ReadLine();
            sdk.Stop();
        }
    }
}
