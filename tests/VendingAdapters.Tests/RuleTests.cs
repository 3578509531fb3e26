using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NORBETRA_L_05;
using TorvaNia.VendingMachines.Adapters.Lista2023;
using TorvaNia.VendingMachines.Adapters.NorteTor;
using Xunit;

namespace VendingAdapters.Tests
{
    public class RuleTests
    {
        [Fact]
        public void NorteTor_CommandIsCompiledToControlBytesAndRepliesDecoded()
        {
            // CompileForDevice turns the bracketed control names into raw characters, so the
            // result starts with SOH, "1", STX, ends with ETX, and has no '<' left.
            var builder = new ASK200CommandBuilder();
            var compiled = builder.CompileForDevice(builder.CommandSTATE());
            Assert.StartsWith("\u00011\u0002", compiled);
            Assert.EndsWith("\u0003", compiled);
            Assert.DoesNotContain("<", compiled);

            var reply = Encoding.ASCII.GetBytes("\u00013\u00025555;2;0\u001E1;1;5555\u001E5555\u0003");
            var decoded = builder.DecompileFromDevice(reply, reply.Length);
            Assert.Equal("<SOH>3<STX>5555;2;0<RS>1;1;5555<RS>5555<ETX>", decoded);
            Assert.True(builder.CheckState_Sleep(decoded));
            // A reply with "3" after SOH is not a success. The "0" reply passes even with
            // lowercase tags.
            Assert.False(ASK200CommandBuilder.IsResponseSuccess(decoded));
            Assert.True(ASK200CommandBuilder.IsResponseSuccess("<soh>0<stx>OK<ETX>"));
        }

        [Fact]
        public void NorbetraL05_2_OpenFrameCarriesAddressAndPortBit()
        {
            var table = new NORBETRA_L_05_02_Class("M");

            Assert.Equal(new byte[] { 0xAA, 0x55, 0x01, 0x01, 0x01, 0x00, 0x00 }, table.getPositionObject("M-01").SendOpenByte);
            // Position names need two digits; "M-1" finds nothing instead of matching "M-01".
            Assert.Null(table.getPositionObject("M-1"));
            // Every position has its own number: 99 distinct ones.
            Assert.Equal(99, table.allPositionInformation().Select(x => x.PositionNo).Distinct().Count());
        }

        [Fact]
        public async Task Lista2023_RetryRepeatsUntilAnswerOrTriesAreUsedUp()
        {
            var calls = 0;
            // A null answer counts as a miss. Two misses and then "ok" take exactly three calls.
            var value = await RetrayHandler.TryCommand(retry: 3, sleepMilliseconds: 1, action: () => Task.FromResult(++calls < 3 ? null : "ok"), log: null);
            Assert.Equal("ok", value);
            Assert.Equal(3, calls);

            calls = 0;
            // False counts as a miss too. The action runs exactly `retry` times, never once more,
            // and the last false is returned.
            Assert.False(await RetrayHandler.TryCommand(retry: 2, sleepMilliseconds: 1, action: () => { calls++; return Task.FromResult(false); }, log: null));
            Assert.Equal(2, calls);
        }
    }
}

namespace VendingAdapters.Tests
{
    using TorvaNia.VendingMachines.Adapters.LantarioTB300.Protocol;

    public class LantarioTB300RuleTests
    {
        [Fact]
        public void StateCommand_IsFramedWithStxEtx_AndReadBack()
        {
            var compiler = new ProtocolCompiler();
            var bytes = compiler.Compile(TbDataRoot.State());

            Assert.Equal(ProtocolCompiler.STX, bytes.First());
            Assert.Equal(ProtocolCompiler.ETX, bytes.Last());
            var twice = bytes.Concat(bytes).ToArray();
            var roots = compiler.Decompile<TbDataRoot>(twice);
            Assert.Equal(2, roots.Length);
            Assert.Equal("state", roots[1].Type.Value);
        }
    }
}
