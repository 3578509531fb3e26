using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using TorvaNia.VendingMachines.Adapters;
using TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// An Ahno board at the adapter's communication interface: answers ControlSingleLock with the
    /// lock's status frame (data: drawer, lock index, 0, locked flag).
    /// </summary>
    internal sealed class AhnoBoardSimulator : ICommunication
    {
        public int Sends;
        public int CorruptReplies;
        public bool StaysLocked;

        public bool IsOpen { get; private set; }
        public string PortName => "SIM";
        public void Open() => IsOpen = true;
        public void Close() => IsOpen = false;

        public byte[] SendCommand(byte[] command, TimeSpan? maxResponseWaitTime = null, CommunicationRetryContext retryContext = null, CancellationToken cancellationToken = default)
        {
            Sends++;
            var request = ProtocolHelper.ParseFrame(command);
            var data = new List<byte>(ProtocolConfig.StartBytes) { 0, request.BoardAddress, request.Command };
            data.AddRange(new byte[] { request.DataField[0], request.DataField[1], 0x00, (byte)(StaysLocked ? 1 : 0) });
            data[4] = (byte)(data.Count + 1);
            data.Add(ProtocolHelper.CalculateChecksum(data.ToArray()));
            var reply = data.ToArray();
            if (CorruptReplies-- > 0)
                reply[reply.Length - 1] ^= 0xFF;
            return reply;
        }
    }

    public class AhnoTests
    {
        [Fact(Timeout = 10000)]
        public Task Open_UnlocksTheLatchOnTheBoard() => Task.Run(() =>
        {
            var board = new AhnoBoardSimulator();
            var ahno = new AhnoSmartLock();
            ahno.Open(board);

            Assert.True(ahno.UnlockLatch(1, 2, 3, 3));
            Assert.Equal(1, board.Sends);
        });

        [Fact(Timeout = 10000)]
        public Task Open_RetriesOnInvalidReplyAndGivesUpWhileLocked() => Task.Run(() =>
        {
            var board = new AhnoBoardSimulator { CorruptReplies = 1 };
            var ahno = new AhnoSmartLock();
            ahno.Open(board);
            Assert.True(ahno.UnlockLatch(1, 2, 3, 3));
            Assert.Equal(2, board.Sends);

            var locked = new AhnoBoardSimulator { StaysLocked = true };
            ahno.Open(locked);
            Assert.False(ahno.UnlockLatch(1, 2, 3, 2));
            Assert.Equal(2, locked.Sends);
        });

        [Fact]
        public void Frame_IsBuiltWithLengthAndXorChecksum_AndParsedBack()
        {
            var frame = ProtocolConfig.BuildCommand(ProtocolConfig.Command.ControlSingleLock, 1, 2, 3);

            Assert.Equal(new byte[] { 0x57, 0x4B, 0x4C, 0x59, 0x0A, 0x01, 0xF2, 0x02, 0x03, 0x57 ^ 0x4B ^ 0x4C ^ 0x59 ^ 0x0A ^ 0x01 ^ 0xF2 ^ 0x02 ^ 0x03 }, frame);
            var parsed = ProtocolHelper.ParseFrame(frame);
            Assert.True(parsed.IsValid);
            Assert.Equal(new byte[] { 2, 3 }, parsed.DataField);

            frame[7] = 9;
            Assert.Equal("Checksum mismatch", ProtocolHelper.ParseFrame(frame).ErrorMessage);
            Assert.Equal("Frame too short", ProtocolHelper.ParseFrame(frame.Take(8).ToArray()).ErrorMessage);
            Assert.Equal("Invalid start bytes", ProtocolHelper.ParseFrame(new byte[9]).ErrorMessage);
        }
    }
}
