/*
 * Common shape of the packet types: each writes its wire bytes into a new array.
 */
using System;

namespace PRN0N1117.Packet
{
    internal interface Packet
    {
        void ToArray(out byte[] Buffer);
    }
}
