using System;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100;
using TorvaNia.VendingMachines.Adapters.AutoCrib;
using TorvaNia.VendingMachines.Adapters.AutoCrib.Extensions;
using TorvaNia.VendingMachines.Adapters.HanelLift.Telegrams;
using TorvaNia.VendingMachines.Adapters.Kardex;
using TorvaNia.VendingMachines.Adapters.ModulaLift;
using VendingMachines.Simulators;
using Xunit;

namespace VendingMachines.Tests
{
    /// <summary>
    /// The adapters' telegram building, parsing and response checking, and the cancel of a running operation.
    /// </summary>
    public class TelegramRuleTests
    {
        [Fact]
        public void HanelLift_BuildsAddressedMacroTelegrams_AndParsesTheThreeReplyKinds()
        {
            var builder = new TelegramBuilder();
            // The "$" in text1 becomes a space because "$" separates the telegram's fields.
            Assert.Equal("*G0071:2301$U XR$000$macro=get_shelf$PM1=3$PM6=Pick up$PM12=55$PM14=1$\r\n",
                builder.GetShelf("7", 1, 3, text1: "Pick$up", pickOLightXMillimeters: 55));

            var status = Assert.IsType<TelegramStatus>(Telegram.Parse("*G2301:0071$V XS$000$LSW_BUSY$\r\n"));
            Assert.True(status.MacroIsStillBeingProcessed);
            Assert.Equal("7", status.LiftNo);

            // ER=99 is read as an interrupted macro and an error.
            var response = Assert.IsType<TelegramResponse>(Telegram.Parse("*G2301:0071$V XA$000$ER=99&L=7&E=1$"));
            Assert.True(response.MacroExecutionInterrupted);
            Assert.True(response.Error);

            var info = Assert.IsType<TelegramInfo>(Telegram.Parse("*G2301:0071$V XI$000$ER=3&C=5&L=7&E=1$"));
            Assert.True(info.ErrorPromptDisplayed);
            Assert.Equal(5, info.ErrorCode);
        }

        [Fact]
        public void HanelLift_RejectsTelegramsOfAnotherLiftOrWithoutEnd()
        {
            // A reply for lift 8 to lift 7 throws InvalidOperationException, while a missing final
            // "$" or an unknown header throws ParserException.
            Assert.Throws<InvalidOperationException>(() => Telegram.Parse("*G2301:0071$V XA$001$ER=0&L=8&E=1$"));
            Assert.Throws<ParserException>(() => Telegram.Parse("*G2301:0071$V XA$001$ER=0&L=7&E=1"));
            Assert.Throws<ParserException>(() => Telegram.Parse("*G9999:0071$V XA$001$ER=0&L=7&E=1$"));

            // A reply read in parts is not complete yet, so the reader waits for the rest.
            Assert.False(new TelegramBuilder().IsComplete("*G2301:0071$V XA$001$"));
            Assert.True(new TelegramBuilder().IsComplete("*G2301:0071$V XA$001$ER=0&L=7&E=1$\r\n"));
        }

        [Fact]
        public void Kardex_BuildsJmifLine_AndTellsArrivalConfirmCancelAndErrorApart()
        {
            var builder = new KardexCommandBuilder { ADDR = "A1", TRAY = 4, QUANT = 2, ART = "An article name longer than twenty" };
            // ART is cut to 20 characters: "An article name long".
            Assert.Equal("0|0007|A1|4|0|0|0|0|0|0|0|0|0|2||An article name long||\r\n", builder.Build("0007"));

            Assert.True(builder.IsComplete("", "203|0007|A1|4|0"));
            Assert.False(builder.IsComplete("", "hello"));

            // A list holding a "107|" line counts as cancel and error but not as confirm.
            var replies = new[] { "0|0007|A1|4|__alive__|", "107|0007|A1|4|" };
            Assert.False(builder.IsConfirmResponse(replies, builder.GetExpectedConfirmedResult("0007")));
            Assert.True(builder.IsCancelResponse(replies, builder.GetExpectedCanceledResult("0007")));
            Assert.True(builder.IsErrorResponse(replies));
            Assert.False(builder.IsErrorResponse(new[] { "203|0007|A1|4|" }));
            // Tray 41's confirmation is not tray 4's.
            Assert.False(builder.IsConfirmResponse(new[] { "0|0007|A1|41|0|" }, builder.GetExpectedConfirmedResult("0007")));
        }

        [Fact]
        public void ModulaLift_PrefixesMachineAndBay_AndKeepsTheDisplayFieldsApart()
        {
            var builder = new CommandBuilder { MachineNo = 2, BayNo = 1 };
            // The prefix "21" is MachineNo 2 followed by BayNo 1.
            Assert.Equal("21|7|CALL|2042|1\r\n", builder.CallCmd(42, 1, 7));
            // "|" and newline in display text become spaces, since "|" separates the fields.
            Assert.Equal("21|8|DISPLAY_SHOW|a b c|3|1\r\n", builder.DisplayShowCmd("a|b\nc", 3, true, 8));
            Assert.Equal("21|8|STATUS\r\n", builder.StatusCmd());
        }

        [Fact]
        public void AutoCrib_ResponsesWaitForLateLines_AndPositionsGroupByRuns()
        {
            var responses = new MachineResponses();
            // With nothing added and no wait, the check is false.
            Assert.False(responses.CheckForCodes(new[] { "MC" }));

            Task.Delay(300).ContinueWith(_ => responses.Add("FET 11A 1-OK", "MC"));
            // Lines added 300 ms later still count when the check waits, here with 3 passed.
            Assert.True(responses.CheckForCodes(new[] { "MC" }, 3));
            Assert.True(responses.CheckForCodes(@"FET[.\s]*\w+ \d-OK"));
            Assert.False(responses.CheckForCodes(new[] { "DO-OK" }, 0));

            var positions = new[] { 1, 2, 3, 7, 8, 10 };
            // Returns the next run of consecutive positions after the given one; after the last
            // position the result is empty.
            Assert.Equal(new[] { 1, 2, 3 }, positions.GetNextPositionGroup(-1));
            Assert.Equal(new[] { 7, 8 }, positions.GetNextPositionGroup(3));
            Assert.Empty(positions.GetNextPositionGroup(10));
        }

        [Fact(Timeout = 30000)]
        public async Task MphAvc100_NewOperationCancelsTheRunningOne_LocationReportedLocked()
        {
            // The port falls in 19000 to 19999, from the process id; the 60 s operator delay keeps
            // the pick running while the lock arrives.
            using (var cabinet = new MphAvc100Simulator(19000 + System.Diagnostics.Process.GetCurrentProcess().Id % 1000) { OperatorDelayMs = 60000 }.Start())
            using (var harness = new AdapterHarness(new MphAvc100Adapter(), cabinet.Port))
            {
                cabinet.Occupied[5] = true;
                Assert.True(harness.Adapter.PerformOperation(OperationType.Pick, AdapterHarness.Pick("5")));
                // Gives the pick time to start before the lock cancels it.
                Thread.Sleep(500);

                Assert.True(harness.Adapter.PerformOperation(OperationType.Lock, AdapterHarness.Pick("5")));

                // The cancelled location must be reported locked, never closed.
                Assert.True(harness.WaitFor(EventType.LOCKLOCKED, 10000));
                Assert.DoesNotContain(EventType.LOCKCLOSED, harness.Events);
            }
        }
    }
}
