using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters
{
    /// <summary>
    /// A locker driven by a serial driver library (NORBETRA, LORRIFEN): the driver is opened on the
    /// configured COM port with the machine name (serial number); a pick or unlock opens its
    /// locations and follows them in the background until they close, time out or are cancelled.
    /// </summary>
    public abstract class SerialLockerAdapterBase : AdapterBase
    {
        private CancellationTokenSource _cts;

        /// <summary>
        /// Whether a pick may hold different locations.
        /// </summary>
        protected virtual bool AllowDifferentPickLocations => false;

        /// <summary>
        /// Opens (or reopens) the driver and returns its state text.
        /// </summary>
        protected abstract string OpenDriver(short comPortNo, string serialNo);

        protected abstract void CloseDriver();

        /// <summary>
        /// Opens the locations; on success calls FollowInBackground.
        /// </summary>
        protected abstract bool Open(PickOperationSettings operationSettings);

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

            CloseDriver();
            var state = OpenDriver(settings.ComPortNo, settings.SerialNo);
            if (state.Contains("Error"))
            {
                ErrorDescription = $"{GetName()}: {state}";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }
            return true;
        }

        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, AllowDifferentPickLocations, GetName());
            return Open(operationSettings);
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            switch (operationType)
            {
                case OperationType.Open:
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

        protected static EventParams CreateEventParams(PickItemLocation location, PickOperationSettings operationSettings)
        {
            return new EventParams
            {
                Location = location.Location, LocationId = location.LocationId, ItemId = location.ItemId, HardwareAddress = location.HardwareAddress,
                Quantity = location.Quantity, ComPortNumber = operationSettings.ComPortNumber, TransactionId = operationSettings.TransactionId,
            };
        }

        protected bool OpenFailed(string description)
        {
            ErrorToken = "OpenDrawerFailed";
            ErrorDescription = $"{GetName()}: {description}";
            VendingMachinesEventSource.Log.Failure(ErrorDescription);
            return false;
        }

        /// <summary>
        /// Cancels the previous follow-up and runs this one in the background.
        /// </summary>
        protected void FollowInBackground(Action<CancellationToken> follow)
        {
            _cts?.Cancel();
            var cts = _cts = new CancellationTokenSource();
            Task.Run(() => follow(cts.Token));
        }

        public override void Dispose()
        {
            _cts?.Cancel();
            CloseDriver();
            base.Dispose();
        }
    }

    /// <summary>
    /// A serial locker with one door: a pick moves the driver to the location's position (the
    /// location is the position number, machine name included), opens the door and follows it by
    /// reading its state: 2 open, 1 closed.
    /// </summary>
    public abstract class SerialDoorLockerAdapterBase : SerialLockerAdapterBase
    {
        private const int DoorOpen = 2;
        private const int DoorClosed = 1;
        private const int PositionTimeoutMilliseconds = 6000;
        private const int DoorTimeoutSeconds = 120;

        protected abstract void MoveToPosition(string positionNo);
        protected abstract bool PositionReached { get; }
        protected abstract string DriverState { get; }
        protected abstract void OpenDoor();
        protected abstract void StartReadDoor();
        protected abstract int DoorState { get; }

        protected override bool Open(PickOperationSettings operationSettings)
        {
            var location = operationSettings.PickLocations.First();
            var eventParams = CreateEventParams(location, operationSettings);

            MoveToPosition(location.Location);
            var end = DateTime.UtcNow.AddMilliseconds(PositionTimeoutMilliseconds);
            while (!PositionReached && DateTime.UtcNow < end)
                Thread.Sleep(50);
            if (!PositionReached)
                return OpenFailed($"position '{location.Location}' not reached ({DriverState})");

            OpenDoor();
            FireEvent(EventType.LocationUnlocked, eventParams);
            FollowInBackground(token => FollowDoor(eventParams, token));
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
            StartReadDoor();
            var end = DateTime.UtcNow.AddSeconds(3);
            while (DoorState == 0 && DateTime.UtcNow < end && !token.IsCancellationRequested)
                Thread.Sleep(50);
            return DoorState;
        }
    }
}
