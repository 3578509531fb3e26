using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.FMBL03
{
    /// <summary>
    /// NORBETRA-L-03 tool locker on a serial port. A pick moves the driver to the location's position (the location is
    /// the position number, machine name included), opens the door and follows it by reading its
    /// state: 2 open, 1 closed.
    /// </summary>
    public class FMBL03Adapter : AdapterBase
    {
        private const int DoorOpen = 2;
        private const int DoorClosed = 1;
        private const int PositionTimeoutMilliseconds = 6000;
        private const int DoorTimeoutSeconds = 120;

        private NORBETRA_L_03.NORBETRA_L_03 _driver;
        private CancellationTokenSource _cts;

        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);
            if (!IsConfiguredComPortValid(settings.ComPortNo))
                return false;
            if (string.IsNullOrWhiteSpace(settings.SerialNo))
            {
                ErrorDescription = $"{GetName()}: the machine name (serial number) is not set";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            _driver?.CloseSerial();
            _driver = new NORBETRA_L_03.NORBETRA_L_03(settings.ComPortNo, settings.SerialNo);
            if (_driver.NowState.Contains("Error"))
            {
                ErrorDescription = $"{GetName()}: {_driver.NowState}";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }
            return true;
        }

        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, false, GetName());
            return Open(operationSettings);
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            switch (operationType)
            {
                case OperationType.Unlock:
                    ValidatePickLocations(operationSettings, false, false, GetName());
                    return Open(operationSettings);
                case OperationType.CancelPickMany:
                    _cts?.Cancel();
                    return true;
                default:
                    ErrorDescription = $"{GetName()}: operation {operationType} is not supported";
                    return false;
            }
        }

        private bool Open(PickOperationSettings operationSettings)
        {
            var location = operationSettings.PickLocations.First();
            var eventParams = new EventParams
            {
                Location = location.Location, LocationId = location.LocationId, ItemId = location.ItemId, HardwareAddress = location.HardwareAddress,
                Quantity = location.Quantity, ComPortNumber = operationSettings.ComPortNumber, TransactionId = operationSettings.TransactionId,
            };

            _driver.PositionAction(location.Location);
            var end = DateTime.UtcNow.AddMilliseconds(PositionTimeoutMilliseconds);
            while (!_driver.NowPositionState && DateTime.UtcNow < end)
                Thread.Sleep(50);
            if (!_driver.NowPositionState)
            {
                ErrorToken = "OpenDrawerFailed";
                ErrorDescription = $"{GetName()}: position '{location.Location}' not reached ({_driver.NowState})";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            _driver.OpenGetToolDoor();
            FireEvent(EventType.LocationUnlocked, eventParams);
            _cts?.Cancel();
            var cts = _cts = new CancellationTokenSource();
            Task.Run(() => FollowDoor(eventParams, cts.Token));
            return true;
        }

        private void FollowDoor(EventParams eventParams, CancellationToken token)
        {
            var opened = false;
            var end = DateTime.UtcNow.AddSeconds(DoorTimeoutSeconds);
            while (!token.IsCancellationRequested && DateTime.UtcNow < end)
            {
                var state = ReadDoor(token);
                if (!opened && state == DoorOpen)
                {
                    opened = true;
                    FireEvent(EventType.LocationOpened, eventParams);
                }
                else if (opened && state == DoorClosed)
                {
                    FireEvent(EventType.LocationClosed, eventParams);
                    FireEvent(EventType.PickManyFinished, eventParams);
                    return;
                }
                Thread.Sleep(500);
            }

            FireEvent(EventType.Cancelled, eventParams);
        }

        private int ReadDoor(CancellationToken token)
        {
            _driver.ReadDoor();
            var end = DateTime.UtcNow.AddSeconds(3);
            while (_driver.DoorState == 0 && DateTime.UtcNow < end && !token.IsCancellationRequested)
                Thread.Sleep(50);
            return _driver.DoorState;
        }

        public override void Dispose()
        {
            _cts?.Cancel();
            _driver?.CloseSerial();
            base.Dispose();
        }
    }
}
