using System.Linq;
using System.Threading.Tasks;
using TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    public class AhnoTests
    {
        [Fact(Timeout = 20000)]
        public Task Open_RetriesOnInvalidReplyAndGivesUpWhileLocked() => Task.Run(() =>
        {
            using (var line = new PtyPair(73))
            using (var board = new AhnoSmartLockSimulator(line.DevicePath) { CorruptReplies = 1 })
            {
                board.AddDrawer(2, 3);
                var ahno = new AhnoSmartLock();
                ahno.Open(new SerialCommunication(73));
                try
                {
                    Assert.True(ahno.UnlockLatch(1, 2, 3, 3));
                    Assert.Equal(2, board.Frames.Length);
                    Assert.True(board.IsUnlocked(2, 3));

                    // The compartment is relocked and jammed, so every attempt of the next unlock
                    // fails.
                    board.PushBack(2, 3);
                    board.Jam(2, 3);
                    // With the last argument 2, two more frames are sent and both fail.
                    Assert.False(ahno.UnlockLatch(1, 2, 3, 2));
                    Assert.Equal(4, board.Frames.Length);
                }
                finally
                {
                    // Closed in finally, so the serial line is released even when an assertion
                    // throws.
                    ahno.Close();
                }
            }
        });

        [Fact]
        public void Frame_IsBuiltWithLengthAndXorChecksum_AndParsedBack()
        {
            var frame = ProtocolConfig.BuildCommand(ProtocolConfig.Command.ControlSingleLock, 1, 2, 3);

            // The checksum is the XOR of every preceding byte, the start bytes included.
            Assert.Equal(new byte[] { 0x57, 0x4B, 0x4C, 0x59, 0x0A, 0x01, 0xF2, 0x02, 0x03, 0x57 ^ 0x4B ^ 0x4C ^ 0x59 ^ 0x0A ^ 0x01 ^ 0xF2 ^ 0x02 ^ 0x03 }, frame);
            var parsed = ProtocolHelper.ParseFrame(frame);
            Assert.True(parsed.IsValid);
            Assert.Equal(new byte[] { 2, 3 }, parsed.DataField);

            // Byte 7 is the first data byte. Changing it breaks the checksum, not the length or
            // the start bytes.
            frame[7] = 9;
            Assert.Equal("Checksum mismatch", ProtocolHelper.ParseFrame(frame).ErrorMessage);
            Assert.Equal("Frame too short", ProtocolHelper.ParseFrame(frame.Take(8).ToArray()).ErrorMessage);
            // Nine zero bytes fail the start-byte check before the checksum is looked at.
            Assert.Equal("Invalid start bytes", ProtocolHelper.ParseFrame(new byte[9]).ErrorMessage);
        }
    }
}
