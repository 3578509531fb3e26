using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using NORBETRA_L_05;

namespace TorvaNia.VendingMachines.Adapters.FMBL05_2
{
    /// <summary>
    /// NORBETRA-L-05-2 drawer cabinet on a serial port. A pick opens the drawers of its locations
    /// (each location is a position number, machine name included) and follows each by reading
    /// its state until it has been opened and closed again.
    /// </summary>
    public class FMBL05_2Adapter : AdapterBase
    {
        private const int DrawerTimeoutSeconds = 120;
        private const int ReadTimeoutMilliseconds = 3000;

        private NORBETRA_L_05_02 _driver;
        private CancellationTokenSource _cts;
        private readonly object _sync = new object();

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
            _driver = new NORBETRA_L_05_02(settings.ComPortNo, settings.SerialNo);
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
            ValidatePickLocations(operationSettings, true, true, GetName());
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
            var locations = operationSettings.PickLocations.GroupBy(x => x.Location).Select(x => x.First()).ToArray();
            var opened = new List<EventParams>();
            foreach (var location in locations)
            {
                var eventParams = new EventParams
                {
                    Location = location.Location, LocationId = location.LocationId, ItemId = location.ItemId, HardwareAddress = location.HardwareAddress,
                    Quantity = location.Quantity, ComPortNumber = operationSettings.ComPortNumber, TransactionId = operationSettings.TransactionId,
                };
                lock (_sync)
                    _driver.OpenDrawer(location.Location);
                if (_driver.NowState.Contains("Error"))
                {
                    ErrorToken = "OpenDrawerFailed";
                    ErrorDescription = $"{GetName()}: drawer '{location.Location}' not opened ({_driver.NowState})";
                    VendingMachinesEventSource.Log.Failure(ErrorDescription);
                    return false;
                }
                FireEvent(EventType.LocationUnlocked, eventParams);
                opened.Add(eventParams);
            }

            _cts?.Cancel();
            var cts = _cts = new CancellationTokenSource();
            Task.Run(() => FollowDrawers(opened, cts.Token));
            return true;
        }

        /// <summary>
        /// A drawer reads true while it is out (open) and false when it is pushed in.
        /// </summary>
        private void FollowDrawers(List<EventParams> drawers, CancellationToken token)
        {
            var open = new HashSet<string>();
            var pending = drawers.ToList();
            var end = DateTime.UtcNow.AddSeconds(DrawerTimeoutSeconds);
            while (pending.Any() && !token.IsCancellationRequested && DateTime.UtcNow < end)
            {
                foreach (var drawer in pending.ToArray())
                {
                    var state = ReadDrawer(drawer.Location, token);
                    if (state == true && open.Add(drawer.Location))
                    {
                        FireEvent(EventType.LocationOpened, drawer);
                    }
                    else if (state == false && open.Contains(drawer.Location))
                    {
                        FireEvent(EventType.LocationClosed, drawer);
                        pending.Remove(drawer);
                    }
                }
                Thread.Sleep(300);
            }

            FireEvent(pending.Any() ? EventType.Cancelled : EventType.PickManyFinished, drawers.First());
        }

        private bool? ReadDrawer(string positionNo, CancellationToken token)
        {
            lock (_sync)
            {
                _driver.startRead(positionNo);
                var end = DateTime.UtcNow.AddMilliseconds(ReadTimeoutMilliseconds);
                while (DateTime.UtcNow < end && !token.IsCancellationRequested)
                {
                    var states = _driver.PositionStateList;
                    if (states.TryGetValue(positionNo, out var isOpen))
                        return isOpen;
                    Thread.Sleep(50);
                }
                return null;
            }
        }

        public override void Dispose()
        {
            _cts?.Cancel();
            _driver?.CloseSerial();
            base.Dispose();
        }
    }
}
