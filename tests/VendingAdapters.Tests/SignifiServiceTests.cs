using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// A Signifi toolbox with state at the adapter's communication interface: drawers start
    /// closed (C); an open command releases the drawer, which springs fully open (O), and reports
    /// its state; the operator pushes it back closed.
    /// </summary>
    internal sealed class SignifiToolboxBoard : Communication
    {
        private readonly Dictionary<string, char> _drawers = new Dictionary<string, char>();
        private bool _open;

        public readonly List<string> Received = new List<string>();

        public override bool IsOpen => _open;
        public override void Open() => _open = true;
        public override void Close() => _open = false;

        public char Drawer(short cabinet, short address) { lock (_drawers) return _drawers.TryGetValue($"{cabinet},{address}", out var s) ? s : 'C'; }

        public void PushBack(short cabinet, short address) { lock (_drawers) _drawers[$"{cabinet},{address}"] = 'C'; }

        protected override void Write(string frame)
        {
            var command = frame.Trim('%', '\n');
            lock (Received) Received.Add(command);
            var name = command.Substring(0, 2);
            var args = command.Substring(2);
            string reply;
            lock (_drawers)
            {
                if (name == "TI")
                    reply = "%IRti00001A2B\n";
                else if (name == "DO")
                    reply = "%IRds" + args + "," + (_drawers[args] = 'O') + "\n";
                else if (name == "DS")
                    reply = "%IRds" + args + "," + (_drawers.TryGetValue(args, out var state) ? state : 'C') + "\n";
                else
                    reply = "%ERxx1\n";
            }
            Task.Delay(20).ContinueWith(_ => OnDataReceived(reply));
        }
    }

    public class SignifiServiceTests
    {
        [Fact(Timeout = 40000)]
        public Task SignifiToolbox_Pick_OpensDrawer_ReportsLockedWhenPushedBack() => Task.Run(async () =>
        {
            var board = new SignifiToolboxBoard();
            SignifiToolboxAdapter._comms[8] = board;
            var vending = new ServiceHarness("S-Signifi", "SignifiToolbox", comPort: 8);
            await vending.Service.InitializeAsync(vending.Device, 8, "", "SN1", 1, (int)AdapterType.SignifiToolbox,
                new[] { new StorageModuleInfo { Id = "2", IsControlled = true, LocationsCount = 1 } }, InitializeReason.Unspecified);

            vending.Service.PickMany(8, new[] { ServiceHarness.Location("2-1-1") }, (int)AdapterType.SignifiToolbox, DeviceType.LocationControlled, vending.Device, true, "Pick");

            Assert.True(vending.WaitFor(EventType.Opened, 15000));
            Assert.Equal('O', board.Drawer(1, 2));
            Assert.Contains(EventType.Unlocked, vending.Events);
            Assert.DoesNotContain(EventType.Locked, vending.Events);
            board.PushBack(1, 2);
            Assert.True(vending.WaitFor(EventType.Locked));
            Assert.Equal("L2-1-1", vending.Last(EventType.Locked).LocationId);
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });
    }
}
