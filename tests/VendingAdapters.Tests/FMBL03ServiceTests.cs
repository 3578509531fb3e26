using System;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using VendingMachines.Simulators;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// The FMBL03 tool locker (FMBL03Adapter over the NORBETRA-L-03 driver) through the vending service, the driver on
    /// COMn and the locker board (Norbetra03Simulator) on the other end of a pseudo-terminal pair.
    /// </summary>
    public class FMBL03ServiceTests
    {
        /// <summary>
        /// Serial number of the locker and prefix of every location; a location is written as
        /// Machine + "-02-03", and the board sees only the part after the prefix.
        /// </summary>
        internal const string Machine = "L03";

        /// <summary>
        /// Assert message for a timed-out wait. It holds the events so far, the context of the last
        /// failure and every frame the board received in hex, so a failure shows how far the
        /// exchange got.
        /// </summary>
        internal static string State(ServiceHarness vending, Norbetra03Simulator board) =>
            string.Join(",", vending.Events) + " | " + vending.Last(EventType.Failure)?.EventContext + " | " +
            string.Join(" ", board.Frames.Select(x => BitConverter.ToString(x)));

        private static void Pick(ServiceHarness vending, short comPort, string location) =>
            vending.Service.PickMany(comPort, new[] { ServiceHarness.Location(location) }, (int)AdapterType.FMBL03, DeviceType.LocationControlled, vending.Device, true, "Pick");

        [Fact(Timeout = 30000)]
        public Task Initialize_WithoutThePort_ReportsTheSerialOpenError() => Task.Run(async () =>
        {
            // The driver opens a file named COMn in the current directory. Deleting COM34 makes
            // sure no pseudo-terminal link is left there, so the open has to fail.
            System.IO.File.Delete("COM34");
            var vending = new ServiceHarness("S-FMBL03-NoPort", "NORBETRA-L-03", serialNumber: Machine, comPort: 34);

            await vending.Service.InitializeAsync(vending.Device, 34, string.Empty, Machine, 1, (int)AdapterType.FMBL03, null, InitializeReason.Unspecified);

            // Failure is the only event; nothing else is reported once the port does not open.
            Assert.Equal(new[] { EventType.Failure }, vending.Events);
            Assert.Contains("Error_Serial open error", vending.Last(EventType.Failure).EventContext.ToString());
        });

        [Fact(Timeout = 30000)]
        public Task Pick_MovesToThePositionAndReleasesTheDoor_ReportsOpenedThenClosed() => Task.Run(() =>
        {
            using (var line = new PtyPair(31))
            using (var board = new Norbetra03Simulator(line.DevicePath))
            {
                var vending = new ServiceHarness("S-FMBL03-Pick", "NORBETRA-L-03", serialNumber: Machine, comPort: 31);

                // The location name carries the machine prefix, and the driver must strip it
                // before moving.
                Pick(vending, 31, Machine + "-02-03");

                Assert.True(vending.WaitFor(EventType.LocationUnlocked), State(vending, board));
                // The board holds the position without the "L03-" prefix.
                Assert.Equal("02-03", board.Position);
                Assert.True(ServiceHarness.WaitUntil(() => board.DoorReleased), State(vending, board));
                // The door can be opened by hand only after the driver has released it, so
                // DoorReleased is awaited first.
                Assert.True(board.OpenDoorByUser());
                Assert.True(vending.WaitFor(EventType.LocationOpened), State(vending, board));
                board.CloseDoorByUser();
                Assert.True(vending.WaitFor(EventType.PickManyFinished), State(vending, board));
                // Exact order: unlock, opened, closed, then the pick finishes. Closing the door is
                // what ends the pick.
                Assert.Equal(new[] { EventType.LocationUnlocked, EventType.LocationOpened, EventType.LocationClosed, EventType.PickManyFinished }, vending.Events);
                // The harness gives each location the id "L" + its name, hence "LL03-02-03".
                Assert.Equal("L" + Machine + "-02-03", vending.Last(EventType.LocationClosed).LocationId);
            }
        });

        [Fact(Timeout = 30000)]
        public Task UnlockCompartment_MovesToThePositionAndReleasesTheDoor() => Task.Run(() =>
        {
            using (var line = new PtyPair(31))
            using (var board = new Norbetra03Simulator(line.DevicePath))
            {
                var vending = new ServiceHarness("S-FMBL03-Unlock", "NORBETRA-L-03", serialNumber: Machine, comPort: 31);

                vending.Service.UnlockCompartment(31, (int)AdapterType.FMBL03, vending.Device, ServiceHarness.Location(Machine + "-04-10"), "Open");

                Assert.True(vending.WaitFor(EventType.LocationUnlocked), State(vending, board));
                Assert.Equal("04-10", board.Position);
                // Release and the user opening the door are retried together until both hold.
                Assert.True(ServiceHarness.WaitUntil(() => board.DoorReleased && board.OpenDoorByUser()), State(vending, board));
                Assert.True(vending.WaitFor(EventType.LocationOpened), State(vending, board));
                board.CloseDoorByUser();
                Assert.True(vending.WaitFor(EventType.LocationClosed), State(vending, board));
            }
        });

        [Fact(Timeout = 30000)]
        public Task CancelWhileTheDoorIsFollowed_ReportsCancelledAndStopsFollowing() => Task.Run(() =>
        {
            using (var line = new PtyPair(32))
            using (var board = new Norbetra03Simulator(line.DevicePath))
            {
                var vending = new ServiceHarness("S-FMBL03-Cancel", "NORBETRA-L-03", serialNumber: Machine, comPort: 32);
                Pick(vending, 32, Machine + "-01-01");
                Assert.True(vending.WaitFor(EventType.LocationUnlocked), State(vending, board));
                Assert.True(ServiceHarness.WaitUntil(() => board.DoorReleased && board.OpenDoorByUser()));
                Assert.True(vending.WaitFor(EventType.LocationOpened), State(vending, board));

                // Cancel arrives while the door is open and its state is still being read.
                vending.Service.CancelPickMany((int)AdapterType.FMBL03, 32, vending.Device, new[] { ServiceHarness.Location(Machine + "-01-01") });

                Assert.True(vending.WaitFor(EventType.Cancelled), State(vending, board));
                board.CloseDoorByUser();
                // 1.5 s gives a driver that kept following the door time to see it closed; no
                // LocationClosed may appear.
                System.Threading.Thread.Sleep(1500);
                Assert.DoesNotContain(EventType.LocationClosed, vending.Events);
            }
        });
    }

    /// <summary>
    /// The NORBETRA-L-03 driver's own rules on the wire: frames and checksums, how replies are taken, and its timeouts.
    /// </summary>
    public class FMBL03RuleTests
    {
        /// <summary>
        /// Frames in hex, space-separated, for assert messages and comparisons.
        /// </summary>
        private static string Hex(byte[][] frames) => string.Join(" ", frames.Select(x => BitConverter.ToString(x)));

        [Fact(Timeout = 30000)]
        public Task Frames_CarryThePositionPortsAndTheSumOfTheirBytes_EachSentTwice() => Task.Run(() =>
        {
            using (var line = new PtyPair(33))
            using (var board = new Norbetra03Simulator(line.DevicePath) { AnswerMoves = false })
            {
                var driver = new NORBETRA_L_03.NORBETRA_L_03(33, "L03");
                try
                {
                    // Both spellings of the prefix are sent; together the two calls must put eight
                    // frames on the line.
                    driver.PositionAction("L03-04-10");
                    driver.PositionAction("l03-04-10");
                    Assert.True(ServiceHarness.WaitUntil(() => board.Frames.Length == 8), Hex(board.Frames));
                    // Releasing the door adds four more frames, and the door read adds at least
                    // two.
                    driver.OpenGetToolDoor();
                    Assert.True(ServiceHarness.WaitUntil(() => board.Frames.Length == 12), Hex(board.Frames));
                    driver.ReadDoor();
                    Assert.True(ServiceHarness.WaitUntil(() => board.Frames.Length >= 14), Hex(board.Frames));

                    // Exact wire order and content. The last byte is the sum of the others: 0x55 +
                    // 0x01 + 0x12 + 0x0A = 0x72, and with 0x00 in place of 0x0A it is 0x68.
                    Assert.Equal(
                        "55-01-12-00-00-00-0A-72 55-01-12-00-00-00-0E-76 55-01-12-00-00-00-0A-72 55-01-12-00-00-00-0E-76 " +
                        "55-01-12-00-00-00-00-68 55-01-12-00-00-00-00-68 55-01-12-00-00-00-00-68 55-01-12-00-00-00-00-68 " +
                        "55-01-12-00-00-00-10-78 55-01-12-00-00-00-10-78 55-01-11-00-00-00-10-77 55-01-11-00-00-00-10-77 " +
                        "55-01-10-00-00-00-00-66 55-01-10-00-00-00-00-66",
                        Hex(board.Frames.Take(14).ToArray()));
                    // The board checked every checksum and rejected none.
                    Assert.Equal(0, board.RejectedFrames);
                    // In this driver, "ok" is the state with no error.
                    Assert.Equal("ok", driver.NowState);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Replies_AreTakenOnlyWhole_DoorByteZeroClosedAnyOtherOpen() => Task.Run(() =>
        {
            using (var line = new PtyPair(33))
            using (var board = new Norbetra03Simulator(line.DevicePath))
            {
                var driver = new NORBETRA_L_03.NORBETRA_L_03(33, "L03");
                try
                {
                    // Noise, then a seven-byte frame without its checksum byte. Neither may be
                    // taken as a reply.
                    board.Send(0x32, 0x32, 0x32);
                    System.Threading.Thread.Sleep(300);
                    board.Send(0x55, 0x01, 0x10, 0x07, 0x00, 0x00, 0x00);
                    System.Threading.Thread.Sleep(300);
                    // No door state is recorded: 0 means no reading has been taken.
                    Assert.False(driver.NowPositionState);
                    Assert.Equal(0, driver.DoorState);

                    // A whole frame with door byte 0x00; its checksum is 0x55 + 0x01 + 0x10 =
                    // 0x66. A door byte of zero gives DoorState 1 (closed).
                    board.Send(0x55, 0x01, 0x10, 0x00, 0x00, 0x00, 0x00, 0x66);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.DoorState == 1, 2000));
                    System.Threading.Thread.Sleep(200);
                    // Door byte 0x07, checksum 0x66 + 0x07 = 0x6D. Any non-zero door byte gives
                    // DoorState 2 (open).
                    board.Send(0x55, 0x01, 0x10, 0x07, 0x00, 0x00, 0x00, 0x6D);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.DoorState == 2, 2000));
                    // Two 0x32 bytes count as the position-reached reply. The three-byte run sent
                    // first did not.
                    board.Send(0x32, 0x32);
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowPositionState, 2000));
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task DoorRead_Unanswered_GivesUpAfterElevenQueriesWithATimeoutError() => Task.Run(() =>
        {
            using (var line = new PtyPair(33))
            using (var board = new Norbetra03Simulator(line.DevicePath) { AnswerDoorReads = false })
            {
                var driver = new NORBETRA_L_03.NORBETRA_L_03(33, "L03");
                try
                {
                    driver.ReadDoor();

                    // The driver gives up within 10 s and leaves the timeout text in NowState.
                    Assert.True(ServiceHarness.WaitUntil(() => driver.NowState != "ok", 10000));
                    Assert.Equal("Error_Read the door state timeout!", driver.NowState);
                    // Waiting 700 ms more shows that no further queries follow the error.
                    System.Threading.Thread.Sleep(700);
                    // Eleven door queries, each sent twice, make 22 frames.
                    Assert.Equal(22, board.Frames.Length);
                    // No reply was taken, so the door state stays unknown.
                    Assert.Equal(0, driver.DoorState);
                }
                finally
                {
                    driver.CloseSerial();
                }
            }
        });

        [Fact(Timeout = 30000)]
        public Task Pick_PositionNeverReached_IsReportedAsOpenDrawerFailedWithoutOpeningTheDoor() => Task.Run(() =>
        {
            using (var line = new PtyPair(33))
            using (var board = new Norbetra03Simulator(line.DevicePath) { AnswerMoves = false })
            {
                var vending = new ServiceHarness("S-FMBL03-Jam", "NORBETRA-L-03", serialNumber: FMBL03ServiceTests.Machine, comPort: 33);

                vending.Service.PickMany(33, new[] { ServiceHarness.Location("L03-03-05") }, (int)AdapterType.FMBL03, DeviceType.LocationControlled, vending.Device, true, "Pick");

                // The move is never confirmed, so the pick must fail within 15 s.
                Assert.True(vending.WaitFor(EventType.Failure, 15000), FMBL03ServiceTests.State(vending, board));
                var failure = vending.Last(EventType.Failure).EventContext.ToString();
                Assert.Contains("OpenDrawerFailed", failure);
                // The failure text names the location that was not reached.
                Assert.Contains("position 'L03-03-05' not reached", failure);
                Assert.DoesNotContain(EventType.LocationUnlocked, vending.Events);
                // The door is never released when the position is not reached.
                Assert.False(board.DoorReleased);
            }
        });
    }
}
