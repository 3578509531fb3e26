using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters;
using TorvaNia.VendingMachines.Adapters.AhnoSmartLock;
using Xunit;

namespace VendingAdapters.Tests
{
    /// <summary>
    /// An Ahno board with state at the adapter's communication interface: every latch (drawer
    /// board, lock index) starts locked, ControlSingleLock releases it, the operator pushing the
    /// lid or drawer back locks it again. Replies carry the lock's status (drawer, lock index, 0, locked).
    /// </summary>
    internal sealed class AhnoBoard : ICommunication
    {
        private readonly HashSet<(byte board, byte index)> _unlocked = new HashSet<(byte, byte)>();

        public bool IsOpen { get; private set; }
        public string PortName => "SIM";
        public void Open() => IsOpen = true;
        public void Close() => IsOpen = false;

        public bool IsUnlocked(byte board, byte index) { lock (_unlocked) return _unlocked.Contains((board, index)); }

        public void PushBack(byte board, byte index) { lock (_unlocked) _unlocked.Remove((board, index)); }

        public byte[] SendCommand(byte[] command, TimeSpan? maxResponseWaitTime = null, CommunicationRetryContext retryContext = null, CancellationToken cancellationToken = default)
        {
            var request = ProtocolHelper.ParseFrame(command);
            bool locked;
            lock (_unlocked)
            {
                if (request.Command == (byte)ProtocolConfig.Command.ControlSingleLock)
                    _unlocked.Add((request.DataField[0], request.DataField[1]));
                locked = !_unlocked.Contains((request.DataField[0], request.DataField[1]));
            }
            var data = new List<byte>(ProtocolConfig.StartBytes) { 0, request.BoardAddress, request.Command, request.DataField[0], request.DataField[1], 0x00, (byte)(locked ? 1 : 0) };
            data[4] = (byte)(data.Count + 1);
            data.Add(ProtocolHelper.CalculateChecksum(data.ToArray()));
            return data.ToArray();
        }
    }

    public class AhnoServiceTests
    {
        [Fact(Timeout = 30000)]
        public Task AhnoSmartLock_Pick_UnlocksDrawerAndCompartment_ReportsPickedWhenLidIsClosed() => Task.Run(async () =>
        {
            var board = new AhnoBoard();
            AhnoSmartLockAdapter._comms[7] = board;
            var vending = new ServiceHarness("S-Ahno", "AhnoSmartLock", comPort: 7);
            await vending.Service.InitializeAsync(vending.Device, 7, "", "SN1", 1, (int)AdapterType.AhnoSmartLock,
                new[] { new StorageModuleInfo { Id = "2", IsControlled = true, LocationsCount = 6 } }, InitializeReason.Unspecified);

            vending.Service.PickMany(7, new[] { ServiceHarness.Location("1-2-5") }, (int)AdapterType.AhnoSmartLock, DeviceType.LocationControlled, vending.Device, true, "Pick");

            Assert.True(vending.WaitFor(EventType.PickSuccessful));
            Assert.True(board.IsUnlocked(2, ProtocolConfig.LockIndexDrawer));
            Assert.True(board.IsUnlocked(2, 5));
            Assert.DoesNotContain(EventType.PickedWithCloseDoor, vending.Events);
            board.PushBack(2, 5);
            Assert.True(vending.WaitFor(EventType.PickedWithCloseDoor));
            Assert.Equal("L1-2-5", vending.Last(EventType.PickedWithCloseDoor).LocationId);
            Assert.DoesNotContain(EventType.Failure, vending.Events);
        });
    }
}
