using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using NORBETRA_L_05;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The NORBETRA-L-05-2 drawer cabinet (FMBL05_2Adapter over the NORBETRA_L_05_02 driver) through the
    /// vending service: the driver opens COM51/COM52, a pseudo-terminal whose other end Norbetra05Simulator
    /// answers. Machine name (serial number) "M": drawer M-01..M-50 is board 1 port 1..50, M-51..M-99 board 2 port 1..49.
    /// </summary>
    public class FMBL05_2ServiceTests
    {
        /// <summary>
        /// The manufacturer name selects the NORBETRA_L_05_02 driver behind the FMBL05_2 adapter.
        /// </summary>
        private const string Manufacturer = "NORBETRA-L-05-2";

        /// <summary>
        /// Number of times the event of that type has been reported so far.
        /// </summary>
        private static int Count(ServiceHarness vending, EventType type) => vending.Events.Count(x => x == type);

        /// <summary>
        /// Assert message: the events and the context of the last failure.
        /// </summary>
        private static string State(ServiceHarness vending) => string.Join(",", vending.Events) + "|" + vending.Last(EventType.Failure)?.EventContext;

        [Fact(Timeout = 60000)]
        public Task FMBL05_2_Initialize_OpensTheCabinetPort() => Task.Run(async () =>
        {
            // xUnit runs the tests of one class one after another, so sharing COM51/COM52 between
            // these tests does not clash.
            using (var pair = new PtyPair(52))
            using (new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var vending = new ServiceHarness("S-FMBL05_2-Init", Manufacturer, serialNumber: "M", comPort: 52);

                await vending.Service.InitializeAsync(vending.Device, 52, "", "M", 1, (int)AdapterType.FMBL05_2, null, InitializeReason.Unspecified);

                // A port that opens is not reported at all; any event here means the initialize
                // went wrong.
                Assert.Empty(vending.Events);
            }
        });

        [Fact(Timeout = 60000)]
        public Task FMBL05_2_Pick_OpensEachDrawer_FollowsThemUntilPulledOutAndPushedIn() => Task.Run(() =>
        {
            using (var pair = new PtyPair(51))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var vending = new ServiceHarness("S-FMBL05_2-Pick", Manufacturer, serialNumber: "M", comPort: 51);
                // M-02 and M-30 are on board 1 (ports 2 and 30); M-53 is board 2, port 3.
                var drawers = new[] { ServiceHarness.Location("M-02"), ServiceHarness.Location("M-30"), ServiceHarness.Location("M-53") };

                vending.Service.PickMany(51, drawers, (int)AdapterType.FMBL05_2, DeviceType.LocationControlled, vending.Device, true, "Pick");

                Assert.True(ServiceHarness.WaitUntil(() => Count(vending, EventType.LocationUnlocked) == 3), State(vending));
                // The last drawer asked for has actually been unlocked on the board.
                Assert.True(ServiceHarness.WaitUntil(() => cabinet.IsUnlocked(2, 3)));
                // Only the open frames (fourth byte 0x01) are kept. There is one per drawer, in
                // the order the drawers were asked for.
                Assert.Equal(
                    new[] { "AA550101020000", "AA550101BB3030", "AA550201040000" },
                    cabinet.Frames.Where(x => x[3] == 0x01).Select(x => string.Concat(x.Select(b => b.ToString("X2")))));
                // Each drawer must be pulled out before it is reported as opened.
                Assert.True(cabinet.PullOut(1, 2) && cabinet.PullOut(1, 30) && cabinet.PullOut(2, 3));
                Assert.True(ServiceHarness.WaitUntil(() => Count(vending, EventType.LocationOpened) == 3), State(vending));

                cabinet.PushIn(1, 2);
                cabinet.PushIn(1, 30);
                cabinet.PushIn(2, 3);

                // The pick finishes only after all three drawers are pushed back in.
                Assert.True(vending.WaitFor(EventType.PickManyFinished), State(vending));
                Assert.Equal(3, Count(vending, EventType.LocationClosed));
                Assert.DoesNotContain(EventType.Failure, vending.Events);
                Assert.DoesNotContain(EventType.Cancelled, vending.Events);
                // A pushed-in drawer is locked again.
                Assert.False(cabinet.IsUnlocked(2, 3));
            }
        });

        [Fact(Timeout = 60000)]
        public Task FMBL05_2_UnlockCompartment_OpensTheDrawer() => Task.Run(() =>
        {
            using (var pair = new PtyPair(51))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var vending = new ServiceHarness("S-FMBL05_2-Unlock", Manufacturer, serialNumber: "M", comPort: 51);

                // M-60 is board 2, port 10.
                vending.Service.UnlockCompartment(51, (int)AdapterType.FMBL05_2, vending.Device, ServiceHarness.Location("M-60"), "Unlock");

                // A failure ends the wait early; the first event must still be the unlock.
                Assert.True(ServiceHarness.WaitUntil(() => vending.Events.Contains(EventType.LocationUnlocked) || vending.Events.Contains(EventType.Failure)), State(vending));
                Assert.Equal(EventType.LocationUnlocked, vending.Events.First());
                Assert.True(ServiceHarness.WaitUntil(() => cabinet.IsUnlocked(2, 10)));
            }
        });

        [Fact(Timeout = 60000)]
        public Task FMBL05_2_CancelWhileDrawerIsFollowed_ReportsCancelled() => Task.Run(() =>
        {
            using (var pair = new PtyPair(52))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var vending = new ServiceHarness("S-FMBL05_2-Cancel", Manufacturer, serialNumber: "M", comPort: 52);
                var drawer = ServiceHarness.Location("M-07");
                vending.Service.PickMany(52, new[] { drawer }, (int)AdapterType.FMBL05_2, DeviceType.LocationControlled, vending.Device, true, "Pick");
                Assert.True(vending.WaitFor(EventType.LocationUnlocked), State(vending));
                Assert.True(ServiceHarness.WaitUntil(() => cabinet.IsUnlocked(1, 7)));

                vending.Service.CancelPickMany((int)AdapterType.FMBL05_2, 52, vending.Device, new[] { drawer });

                Assert.True(vending.WaitFor(EventType.Cancelled), State(vending));
                // The cancelled event carries the id of the drawer, "L" + "M-07".
                Assert.Equal("LM-07", vending.Last(EventType.Cancelled).LocationId);
                // A cancelled pick does not also finish.
                Assert.DoesNotContain(EventType.PickManyFinished, vending.Events);
            }
        });

        [Fact(Timeout = 60000)]
        public Task FMBL05_2_PortThatDoesNotOpen_FailsInitialize_ThenPickReportsOpenDrawerFailed() => Task.Run(async () =>
        {
            // Removes the COM52 link from the current directory, so the driver cannot open the
            // port.
            File.Delete(Path.Combine(System.Environment.CurrentDirectory, "COM52"));
            var vending = new ServiceHarness("S-FMBL05_2-NoPort", Manufacturer, serialNumber: "M", comPort: 52);

            await vending.Service.InitializeAsync(vending.Device, 52, "", "M", 1, (int)AdapterType.FMBL05_2, null, InitializeReason.Unspecified);
            Assert.True(vending.WaitFor(EventType.Failure), State(vending));
            Assert.Contains("Error_Serial open error", vending.Last(EventType.Failure).EventContext.ToString());

            vending.Service.PickMany(52, new[] { ServiceHarness.Location("M-04") }, (int)AdapterType.FMBL05_2, DeviceType.LocationControlled, vending.Device, true, "Pick");

            // The first failure comes from initialize and the second from the pick on the unopened
            // port.
            Assert.True(ServiceHarness.WaitUntil(() => Count(vending, EventType.Failure) == 2), State(vending));
            Assert.Contains("OpenDrawerFailed", vending.Last(EventType.Failure).EventContext.ToString());
            Assert.DoesNotContain(EventType.LocationUnlocked, vending.Events);
        });
    }

    /// <summary>
    /// The NORBETRA_L_05_02 driver's rules on the wire, against Norbetra05Simulator on COM53/COM54.
    /// </summary>
    public class FMBL05_2RuleTests
    {
        /// <summary>
        /// Status poll for one board: the board number is the only byte that changes.
        /// </summary>
        private static byte[] Poll(int board) => new byte[] { 0xAA, 0x55, (byte)board, 0xF8, 0x8F, 0x00, 0x00 };

        [Fact(Timeout = 30000)]
        public Task Driver_BoardRead_DecodesEachBitLowFirstAsOpenWhenClear_Board2StopsAt49_OneReplyEndsThePoll() => Task.Run(() =>
        {
            using (var pair = new PtyPair(53))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var driver = new NORBETRA_L_05_02(53, "M");
                try
                {
                    // Both boards are opened whole, so any drawer can be pulled out; the last
                    // unlock is M-99 (board 2, port 49).
                    driver.OpenAllDrawer(1);
                    driver.OpenAllDrawer(2);
                    Assert.True(ServiceHarness.WaitUntil(() => cabinet.IsUnlocked(2, 49)));
                    // The open-all frame for board 1 goes first.
                    Assert.Equal(new byte[] { 0xAA, 0x55, 0x01, 0xF7, 0x7F, 0x00, 0x00 }, cabinet.Frames[0]);
                    Assert.True(cabinet.PullOut(1, 1) && cabinet.PullOut(1, 9) && cabinet.PullOut(1, 50) && cabinet.PullOut(2, 49));

                    driver.startRead(1);
                    // Board 1 yields one entry per drawer, 50 in all. Each bit is read low first,
                    // and a clear bit means open.
                    Assert.True(ServiceHarness.WaitUntil(() => driver.PositionStateList.Count == 50, 5000));
                    // Only the drawers pulled out are true, in drawer order.
                    Assert.Equal(new[] { "M-01", "M-09", "M-50" }, driver.PositionStateList.Where(x => x.Value).Select(x => x.Key));
                    // One reply ends the poll, so after 1.2 s no further poll of board 1 has been
                    // sent.
                    var polls = cabinet.Frames.Count(x => x.SequenceEqual(Poll(1)));
                    Thread.Sleep(1200);
                    Assert.Equal(polls, cabinet.Frames.Count(x => x.SequenceEqual(Poll(1))));

                    driver.startRead(2);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.PositionStateList.Count == 49, 5000));
                    // Board 2 numbering starts at M-51 and has only 49 drawers, ending at M-99.
                    Assert.Equal("M-51", driver.PositionStateList.Keys.First());
                    Assert.Equal(new[] { "M-99" }, driver.PositionStateList.Where(x => x.Value).Select(x => x.Key));
                    // An empty NowState means no error in this driver.
                    Assert.Equal(string.Empty, driver.NowState);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Driver_UnknownPositionOrBoard_IsRejectedWithoutSending() => Task.Run(() =>
        {
            using (var pair = new PtyPair(53))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath).Start())
            {
                var driver = new NORBETRA_L_05_02(53, "M");
                try
                {
                    // A name without two digits is neither sent nor flagged as an error.
                    driver.OpenDrawer("M-1");
                    Assert.Equal(string.Empty, driver.NowState);
                    // Only boards 1 and 2 exist.
                    driver.startRead(3);
                    Assert.Equal("Error_Data entry format error！", driver.NowState);
                    // M-100 is past the last drawer, M-99.
                    driver.startRead("M-100");
                    Assert.Equal("Error_PositionNo invalid！", driver.NowState);
                    driver.startRead(3);
                    Assert.Equal("Error_PositionNo invalid！", driver.NowState);

                    // After a pause, no frame at all has reached the cabinet from these calls.
                    Thread.Sleep(800);
                    Assert.Empty(cabinet.Frames);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Driver_SilentBoard_PollIsSent21TimesThenReadTimesOut() => Task.Run(() =>
        {
            using (var pair = new PtyPair(54))
            using (var cabinet = new Norbetra05Simulator(pair.DevicePath) { Answering = false }.Start())
            {
                var driver = new NORBETRA_L_05_02(54, "M");
                try
                {
                    // M-55 lies on board 2, so board 2 is polled.
                    driver.startRead("M-55");

                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowState.Length > 0, 15000));
                    Assert.Equal("Error_Motor communication timeout！", driver.NowState);
                    Thread.Sleep(700);
                    // Twenty-one polls go unanswered before the timeout, all of them for board 2.
                    Assert.Equal(21, cabinet.Frames.Length);
                    Assert.All(cabinet.Frames, x => Assert.Equal(Poll(2), x));
                    // A read that timed out records no drawer states.
                    Assert.Empty(driver.PositionStateList);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });
    }
}
