/*
 * Byte codes found in the confirmation field of a device reply. Open requires
 * CommadExecutionComplete and UpCard requires ReadyToTransfer.
 */
namespace PRN0N1117.Command
{
    internal abstract class Confirmation
    {
        public static byte CommadExecutionComplete = 0;
        public static byte WrongPacket = 1;
        public static byte WrongData = 2;
        public static byte ReadyToTransfer = 3;
        public static byte NoCard = 3;
    }
}
