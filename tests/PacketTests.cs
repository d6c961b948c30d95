/*
 * Builds a valid frame with each packet class's ToArray, then checks that Parse accepts it but
 * refuses it once it is cut short or one of its bytes is changed.
 */
using PRN0N1117.Command;
using PRN0N1117.Packet;
using Xunit;

namespace PRN0N1117.Tests
{
    public class PacketTests
    {
        [Fact]
        public void AcknowledgeParse_RefusesWrongChecksumAndShortReply()
        {
            byte[] frame;
            new Acknowledge(Defination.Header, Defination.Address, Identifier.Acknowledge, Confirmation.ReadyToTransfer, null).ToArray(out frame);
            Acknowledge acknowledge;
            Assert.True(Acknowledge.Parse(frame, out acknowledge));
            // The range drops every byte from index 11 on, so the frame is no longer complete.
            Assert.False(Acknowledge.Parse(frame[..11], out acknowledge));
            frame[11]++;
            Assert.False(Acknowledge.Parse(frame, out acknowledge));
            // A failed Parse must leave the out value null.
            Assert.Null(acknowledge);
        }

        [Fact]
        public void DataParse_RefusesWrongChecksumAndShortReply()
        {
            byte[] frame;
            new Data(Defination.Header, Defination.Address, Identifier.EndOfData, new byte[12]).ToArray(out frame);
            Data data;
            Assert.True(Data.Parse(frame, out data));
            Assert.False(Data.Parse(frame[..22], out data));
            // Raising byte 21 makes the stored checksum disagree with the bytes.
            frame[21]++;
            Assert.False(Data.Parse(frame, out data));
            Assert.Null(data);
        }
    }
}
