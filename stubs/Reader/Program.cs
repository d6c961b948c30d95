// Stand-in for the card reader: `dotnet run --project stubs/Reader -- PORT`. Each line typed on
// standard input is a card held to the reader; an Open command prints the relay and its delay.
using System;

namespace Reader
{
    public class Program
    {
        public static void Main(string[] args)
        {
            using (CardReader reader = new CardReader(args[0], Console.Out))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    reader.Present(line);
                }
            }
        }
    }
}
