/*
 * Header and address written into every outgoing packet and required unchanged in every reply.
 */
namespace PRN0N1117.Command
{
    internal abstract class Defination
    {
        public static ushort Header = 61185;
        public static uint Address = 4294967295u;
    }
}
