using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Frames;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// How the serial links cut the bytes that arrive in pieces into frames.
    /// </summary>
    public class SerialFramingRuleTests
    {
        [Fact]
        public void Ahno_ReplyIsCollectedPastNoiseUntilItsLengthByte_ElseTheWaitEndsWithWhatCame()
        {
            var frame = ProtocolConfig.BuildCommand(ProtocolConfig.Command.ReadSingleLockStatus, 1, 2, 3);
            var response = new SerialCommunicationResponse(new SerialPort());

            // The two bytes before the frame are skipped. Only five frame bytes arrive, so the 50
            // ms wait ends and returns just those.
            response.Add(new byte[] { 0x00, 0x42 }.Concat(frame.Take(5)).ToArray(), 7);
            Assert.Equal(frame.Take(5).ToArray(), response.GetResult(TimeSpan.FromMilliseconds(50), CancellationToken.None));

            // Once the rest arrives, the length byte is satisfied and the whole frame comes back.
            response.Add(frame.Skip(5).ToArray(), frame.Length - 5);
            Assert.Equal(frame, response.GetResult(TimeSpan.FromSeconds(5), CancellationToken.None));

            // After Reset nothing is held, and the wait ends empty.
            response.Reset();
            Assert.Empty(response.GetResult(TimeSpan.FromMilliseconds(10), CancellationToken.None));
        }

        [Fact]
        public void Signifi_TextIsCutIntoWholeFrames_DroppingNoiseAndWaitingForTheRest()
        {
            var splitter = new FrameSplitter();

            // The leading "xx" is dropped. The unfinished frame is kept, not returned.
            Assert.Empty(splitter.Add("xx%IRcs1,2,"));
            // A frame ends at '\n'. The trailing "%IRds" waits for the next Add and completes
            // there.
            Assert.Equal(new[] { "%IRcs1,2,A3,O\n", "%IRti00001A2B\n" }, splitter.Add("A3,O\n%IRti00001A2B\n%IRds"));
            Assert.Equal(new[] { "%IRds1,2,O\n", "%FRdp1,2\n" }, splitter.Add("1,2,O\n%FRdp1,2\n"));
            // Build adds the leading '%' and the closing '\n'.
            Assert.Equal("%DO1,2\n", FrameSplitter.Build("DO1,2"));
        }
    }
}
