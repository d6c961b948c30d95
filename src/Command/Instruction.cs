/*
 * Instruction byte at offset 9 of a command packet, choosing what the device does.
 */
namespace PRN0N1117.Command
{
    internal abstract class Instruction
    {
        public static byte UpCard = 1;
        public static byte Open = 2;
    }
}
