/*
 * Packet-type byte at offset 6: Command goes out, and Acknowledge and EndOfData are required on
 * replies.
 */
namespace PRN0N1117.Command
{
    internal abstract class Identifier
    {
        public static byte Command = 1;
        public static byte Acknowledge = 2;
        public static byte Data = 3;
        public static byte EndOfData = 4;
    }
}
