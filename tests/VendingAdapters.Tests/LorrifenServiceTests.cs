using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The NORBETRA-L-01 (LORRIFEN) lift locker (NORBETRA01AdapterProxy over the part 131 driver) through the
    /// vending service, the driver on one end of a pseudo-terminal pair and LorrifenSimulator on the other.
    /// </summary>
    public class LorrifenServiceTests
    {
        /// <summary>
        /// This frame ends every door sequence. One OpenDoor sends it four times (two before the
        /// open frames, two after), so a count of 4 means one full sequence, including the final
        /// switch-off.
        /// </summary>
        private const string DoorOutputsOff = "55 03 13 00 00 00 00 6B";

        /// <summary>
        /// Diagnostic text for failed asserts: events, frames seen by the simulator, and the last
        /// failure's context.
        /// </summary>
        private static string State(ServiceHarness vending, LorrifenSimulator locker)
            => string.Join(",", vending.Events) + "|" + string.Join(",", locker.Frames) + "|" + vending.Last(EventType.Failure)?.EventContext;

        [Fact(Timeout = 60000)]
        public Task Lorrifen_Initialize_OpensTheComPort_ElseReportsTheDriversOpenError() => Task.Run(async () =>
        {
            // The pair is disposed before the second half, so port 63 exists only for the first
            // InitializeAsync.
            using (new PtyPair(63))
            {
                var vending = new ServiceHarness("S-Lorrifen-Init", "NORBETRA-L-01", serialNumber: "LF3", comPort: 63);
                await vending.Service.InitializeAsync(vending.Device, 63, "", "LF3", 1, (int)AdapterType.LORRIFEN, null, InitializeReason.Unspecified);
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }

            var missing = new ServiceHarness("S-Lorrifen-NoPort", "NORBETRA-L-01", serialNumber: "LF4", comPort: 64);
            // Removes any COM64 path, so the driver has no port to open. Its open error must reach
            // the failure context.
            System.IO.File.Delete("COM64");
            await missing.Service.InitializeAsync(missing.Device, 64, "", "LF4", 1, (int)AdapterType.LORRIFEN, null, InitializeReason.Unspecified);
            Assert.Contains("Error_Serial open error", missing.Last(EventType.Failure)?.EventContext?.ToString());
        });

        [Fact(Timeout = 60000)]
        public Task Lorrifen_Pick_MovesToThePositionAndOpensTheDoor_ReportsOpenedThenClosedWhenTheUserShutsIt() => Task.Run(() =>
        {
            using (var pair = new PtyPair(61))
            using (var locker = new LorrifenSimulator(pair.DevicePath))
            {
                var vending = new ServiceHarness("S-Lorrifen-Pick", "NORBETRA-L-01", serialNumber: "LF1", comPort: 61);

                // Location "LF1-02-05" drives the lift to "2/5 2/11", and the event id is "L" plus
                // the whole location, "LLF1-02-05".
                vending.Service.PickMany(61, new[] { ServiceHarness.Location("LF1-02-05") }, (int)AdapterType.LORRIFEN, DeviceType.LocationControlled, vending.Device, true, "Pick");

                Assert.True(vending.WaitFor(EventType.LocationUnlocked), State(vending, locker));
                Assert.Equal("2/5 2/11", locker.Position);
                Assert.True(vending.WaitFor(EventType.LocationOpened), State(vending, locker));
                Assert.True(locker.DoorOpen);
                // Acts as the user shutting the door, which is what ends the pick with
                // LocationClosed and PickManyFinished.
                locker.DoorOpen = false;
                Assert.True(vending.WaitFor(EventType.PickManyFinished), State(vending, locker));
                Assert.Equal("LLF1-02-05", vending.Last(EventType.LocationClosed).LocationId);
                Assert.True(ServiceHarness.WaitUntil(() => locker.Frames.Count(x => x == DoorOutputsOff) == 4), State(vending, locker));
                // The door output is left switched off after the sequence.
                Assert.False(locker.IsOn(3, 6));
                Assert.DoesNotContain(EventType.Failure, vending.Events);
            }
        });

        [Fact(Timeout = 60000)]
        public Task Lorrifen_CancelPickWhileTheDoorIsOpen_StopsFollowingTheDoorAndReportsCancelled() => Task.Run(() =>
        {
            using (var pair = new PtyPair(62))
            using (var locker = new LorrifenSimulator(pair.DevicePath))
            {
                var vending = new ServiceHarness("S-Lorrifen-Cancel", "NORBETRA-L-01", serialNumber: "LF2", comPort: 62);
                var location = ServiceHarness.Location("LF2-03-07");
                vending.Service.PickMany(62, new[] { location }, (int)AdapterType.LORRIFEN, DeviceType.LocationControlled, vending.Device, true, "Pick");
                Assert.True(vending.WaitFor(EventType.LocationOpened), State(vending, locker));
                // "LF2-03-07" goes to "2/7 2/12".
                Assert.Equal("2/7 2/12", locker.Position);

                // Cancels while the door is still open.
                vending.Service.CancelPickMany((int)AdapterType.LORRIFEN, 62, vending.Device, new[] { location });

                Assert.True(vending.WaitFor(EventType.Cancelled), State(vending, locker));
                // Closing the door after the cancel still completes the switch-off frames, but it
                // must raise neither LocationClosed nor PickManyFinished.
                locker.DoorOpen = false;
                Assert.True(ServiceHarness.WaitUntil(() => locker.Frames.Count(x => x == DoorOutputsOff) == 4), State(vending, locker));
                Assert.DoesNotContain(EventType.LocationClosed, vending.Events);
                Assert.DoesNotContain(EventType.PickManyFinished, vending.Events);
            }
        });
    }

    /// <summary>
    /// The part 131 driver's own rules on the wire: frames and sums, reply parsing, the door sequence and the read timeout.
    /// </summary>
    public class LorrifenDriverRuleTests
    {
        [Fact(Timeout = 30000)]
        public Task Driver_BoardFramesCarryAOneByteSumAndGoTwice_MotorFramesATwoByteSumAndGoOnce() => Task.Run(() =>
        {
            using (var pair = new PtyPair(63))
            using (var locker = new LorrifenSimulator(pair.DevicePath))
            {
                // The second argument is the location prefix, matching the "M-" locations below.
                var driver = new global::LORRIFEN.LORRIFEN(63, "M");
                try
                {
                    driver.PositionAction("M-07-03");
                    driver.PositionAction("M-09-01");
                    driver.MotorUpDown(0);
                    driver.MotorUpDown(-1);
                    driver.MotorJerk();
                    driver.GoOrigin();

                    Assert.True(ServiceHarness.WaitUntil(() => locker.Frames.Length >= 7), string.Join(",", locker.Frames));
                    // Waits a little longer so that any extra frame would show up in the exact
                    // comparison. Both the order and the count of frames are checked.
                    Thread.Sleep(300);
                    Assert.Equal(new[]
                    {
                        "55 02 12 00 00 00 03 6C", "55 03 12 00 00 00 01 6B",
                        "55 02 12 00 00 00 03 6C", "55 03 12 00 00 00 01 6B",
                        "01 27 04 FF FF FF FF 04 28",
                        "01 29 01 20 00 4B",
                        "01 27 04 00 01 38 80 00 E5",
                    }, locker.Frames);
                    // No frame was rejected by the simulator.
                    Assert.Empty(locker.BadFrames);
                }
                finally
                {
                    // Closed in finally so the port is released even when an assert fails. Other
                    // tests open 63 and 64 again.
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Driver_RepliesSetPositionReachedDoorStateAndMotorState() => Task.Run(() =>
        {
            using (var pair = new PtyPair(64))
            using (var locker = new LorrifenSimulator(pair.DevicePath) { MotorMilliseconds = 2000 })
            {
                var driver = new global::LORRIFEN.LORRIFEN(64, "M");
                try
                {
                    driver.PositionAction("M-06-09");
                    // PositionAction returns before the position is reached. The flag is set
                    // later, from the reply.
                    Assert.False(driver.NowPositionState);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowPositionState, 5000), "position: " + string.Join(",", locker.Frames));
                    Assert.Equal("2/9 2/15", locker.Position);

                    driver.ReadDoor();
                    // DoorState 1 means closed and 2 means open. It stays 0 while no reply has
                    // come (see the timeout test).
                    Assert.True(ServiceHarness.WaitUntil(() => driver.DoorState == 1, 5000), "door closed: " + string.Join(",", locker.Frames));
                    Assert.Contains("55 03 10 00 00 00 00 68", locker.Frames);
                    Thread.Sleep(300);
                    locker.DoorOpen = true;
                    driver.ReadDoor();
                    Assert.True(ServiceHarness.WaitUntil(() => driver.DoorState == 2, 5000), "door open: " + string.Join(",", locker.Frames));
                    Thread.Sleep(300);
                    var reads = locker.Frames.Length;
                    Thread.Sleep(1300);
                    // No frames follow for 1.3 s once the door state is read, so door reads do not
                    // repeat by themselves.
                    Assert.Equal(reads, locker.Frames.Length);

                    driver.ReadMotor();
                    // NowMotorState 2 is standing and 1 is running.
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowMotorState == 2, 5000), "motor standing: " + string.Join(",", locker.Frames));
                    driver.MotorUpDown(1000);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowMotorState == 1, 5000), "motor running: " + string.Join(",", locker.Frames));
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowMotorState == 2, 5000), "motor stopped: " + string.Join(",", locker.Frames));
                    driver.EndReadMotor();
                    Thread.Sleep(600);
                    var polls = locker.Frames.Length;
                    Thread.Sleep(1100);
                    // After EndReadMotor and a short settle time, polling must stop completely.
                    Assert.Equal(polls, locker.Frames.Length);
                    Assert.DoesNotContain("Error", driver.NowState);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Driver_OpenDoor_SwitchesBoard3OffThenOutput6OnForTwoTicksThenBoard3OffAtTheSixth() => Task.Run(() =>
        {
            using (var pair = new PtyPair(63))
            using (var locker = new LorrifenSimulator(pair.DevicePath))
            {
                var driver = new global::LORRIFEN.LORRIFEN(63, "M");
                try
                {
                    var clock = Stopwatch.StartNew();
                    driver.OpenDoor();

                    Assert.True(ServiceHarness.WaitUntil(() => locker.Frames.Length >= 8, 10000), string.Join(",", locker.Frames));
                    // The whole door sequence takes at least 5.5 s.
                    Assert.True(clock.ElapsedMilliseconds >= 5500, clock.ElapsedMilliseconds.ToString());
                    const string off = "55 03 13 00 00 00 00 6B", open = "55 03 12 00 00 00 06 70";
                    Assert.Equal(new[] { off, off, open, open, open, open, off, off }, locker.Frames);
                    Assert.True(locker.DoorOpen);
                    // The door stays open while its output ends switched off.
                    Assert.False(locker.IsOn(3, 6));
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Driver_DoorReadUnanswered_IsSentElevenTimesThenTimesOut_AndTheFirstErrorStays() => Task.Run(() =>
        {
            using (var pair = new PtyPair(64))
            using (var locker = new LorrifenSimulator(pair.DevicePath) { Silent = true })
            {
                var driver = new global::LORRIFEN.LORRIFEN(64, "M");
                try
                {
                    driver.ReadDoor();

                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowState.Contains("Error"), 15000));
                    Assert.Equal("Error_Read door status timeout!", driver.NowState);
                    // 22 frames are eleven sends of a board frame that always goes out twice.
                    Assert.Equal(22, locker.Frames.Count(x => x == "55 03 10 00 00 00 00 68"));
                    // Without any reply, DoorState keeps its initial 0.
                    Assert.Equal(0, driver.DoorState);

                    driver.CloseSerial();
                    driver.OpenDoor();
                    // A later call on the closed port keeps the first error instead of replacing
                    // it.
                    Assert.Equal("Error_Read door status timeout!", driver.NowState);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });
    }
}
