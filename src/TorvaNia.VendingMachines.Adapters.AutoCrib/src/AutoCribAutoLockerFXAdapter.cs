/*
 * Connects the vending-machine framework to a locker reached over TCP. Initialization checks and
 * splits the configured endpoint, points the device object at it and runs box discovery. Each
 * operation then becomes an open, a lock, a door-status query or an immediate success. Opening a
 * box sends LON and raises started and finished events. It then blocks while waiting for the door
 * to open and then to close, and ends with a closed or cancelled event. One
 * CancellationTokenSource is shared by all calls, so every open or lock request cancels the
 * previous one and ends any door wait still running in another call.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using TorvaNia.VendingMachines.Adapters.AutoCrib.Extensions;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCribAutoLockerFXAdapter : AdapterBase
    {
        private AutoCribAutoLockerFX _autoCrib;
        /// <summary>
        /// OpenLocation replaces this and SetCancelRequired cancels it, so a later open or lock
        /// request ends the door waits of an earlier OpenLocation.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private object _sync = new object();
        /// <summary>
        /// Port used when the configured address carries none; IsInitialized compares against the
        /// same fallback.
        /// </summary>
        private int TCPPortNo = 10001;
        private string _latestItemId;
        /// <summary>
        /// Box whose door OpenLocation saw open and is still waiting on to close; null otherwise.
        /// </summary>
        private string _openedAddress;
        private string IPAddress;

        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (string.IsNullOrWhiteSpace(settings.IPAddress) ||
                !Eldatix.TorvaNia.Infrastructure.Url.NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = GetName() + $": IP address '{settings.IPAddress}' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            // Host and optional port come from one setting; a setting without a port falls back to
            // 10001.
            IPAddress = Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetIPAddress(settings.IPAddress);
            TCPPortNo = (Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetPortNo(settings.IPAddress)) ?? 10001;
            // On re-initialization the existing device object is kept and only pointed at the new
            // endpoint.
            if (_autoCrib == null)
            {
                _autoCrib = new AutoCribAutoLockerFX();
            }
            _autoCrib.IPAddress = IPAddress;
            _autoCrib.PortNo = TCPPortNo;

            // Discovery runs synchronously here and its raw response is published in the Location
            // field of a DiscoveringDevices event. IsInitialized stays false until the device
            // reports discovery processed.
            DiscoverBoxes();

            VendingMachinesEventSource.Log.Info(GetName() + " was initialized");
            return true;
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            // False when no endpoint is set yet, which also keeps the uncreated _autoCrib from
            // being read. Also false when the request names a different host or port, or while
            // discovery is unfinished. A request without an IP address is not compared.
            if (string.IsNullOrWhiteSpace(this.IPAddress) || // not initialized yet
                !string.IsNullOrWhiteSpace(request.IPAddress) && (this.IPAddress != Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetIPAddress(request.IPAddress) || TCPPortNo != (Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetPortNo(request.IPAddress) ?? 10001)) || // reconfigure is needed
                !_autoCrib.IsDSCProcessed) // discovering boxes process is unfinished
            {
                return false;
            }

            return base.IsInitialized(request);
        }

        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, true, GetName());
            // Several pick locations are accepted only if they share one hardware address: two
            // locations on box 5 pass, but boxes 5 and 7 throw. Callers then use only the first
            // location.
            if (operationSettings.PickLocations.Count() > 1)
            {
                if (operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1)
                {
                    throw new Exception(GetName() + $": pick from more locations is allowed for one module only ({string.Join(",", operationSettings.PickLocations.Select(x => x.Location))}).");
                }
            }
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            EventParams eparams = null;
            // Only these three operations carry a location, so eparams stays null for all others.
            if (operationType == OperationType.OpenSinglePickLocation ||
                operationType == OperationType.LockSinglePickLocation ||
                operationType == OperationType.CancelPickMany)
            {
                ValidatePickLocations(operationSettings);
                var pickLocation = operationSettings.PickLocations.First();
                eparams = new EventParams
                {
                    Location = pickLocation.Location,
                    LocationId = pickLocation.LocationId,
                    HardwareAddress = pickLocation.HardwareAddress,
                    Quantity = pickLocation.Quantity,
                    ItemId = pickLocation.ItemId,
                    LocationRule = pickLocation.LocationRule,
                    TransactionId = operationSettings.TransactionId,
                };
            }

            switch (operationType)
            {
                case OperationType.LockSinglePickLocation:
                    return LockLocation(eparams);
                case OperationType.OpenSinglePickLocation:
                    return OpenLocation(eparams);
                case OperationType.CancelPickMany:
                    return CancelPickMany(eparams);
                case OperationType.RetrieveDoorStatus:
                    return RetrieveDoorStatus();
                case OperationType.RetrieveCurrentLocation:
                    // These two operations need no device traffic and just report success.
                    return true;
                case OperationType.WakeUpPickLocation:
                    return true;
                case OperationType.PickPlaceClose:
                    return OnFinish(null, true);
                default:
                    throw new ArgumentNullException(GetName() + ": Not implemented operation operationType");
            }
        }

        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);
            // Only the first location is opened; validation guarantees that any others name the
            // same box.
            var pickLocation = operationSettings.PickLocations.First();
            var eparams = new EventParams
            {
                Location = pickLocation.Location,
                LocationId = pickLocation.LocationId,
                HardwareAddress = pickLocation.HardwareAddress,
                Quantity = pickLocation.Quantity,
                ItemId = pickLocation.ItemId,
                LocationRule = pickLocation.LocationRule,
                TransactionId = operationSettings.TransactionId,
            };

            return OpenLocation(eparams);
        }
        
        private bool OpenLocation(EventParams @event)
        {
            try
            {
                // Pads the hardware address to three digits, e.g. 7 becomes 007. It throws for
                // anything other than 1–126 or ALL, and that exception is handled by the catch
                // below.
                var address = AutoLockerFXParser.GetAddress(@event.HardwareAddress);
                if (!_autoCrib.IsAddressDiscovered(address))
                {
                    ErrorToken = "InvalidLockerBoxNumber";
                    ErrorDescription = $"Invalid {GetName()} box address '{address}'";
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Invalid box address '{address}'");
                    return false;
                }
                // Repeating an open for the box whose door is already open re-raises started and
                // finished without sending LON or waiting again.
                if (IsSameAddress(address))
                {
                    FireEvent(@event, EventType.LocationStarted);
                    FireEvent(@event, EventType.LocationFinished);
                    return true;
                }

                _latestItemId = @event.ItemId;

                // Cancels any earlier open still waiting on a door before this call installs its
                // own token source.
                SetCancelRequired();
                _tokenSource?.Dispose();
                var tokenSource = new CancellationTokenSource();
                var token = tokenSource.Token;
                _tokenSource = tokenSource;

                if (tokenSource.IsCancellationRequested)
                {
                    return true;
                }

                // Started and finished fire right after LON is sent, before the door has
                // physically opened.
                _autoCrib.LON(address, 1);
                FireEvent(@event, EventType.LocationStarted);
                FireEvent(@event, EventType.LocationFinished);
                var isDoorOpened = false;
                // Blocks in WaitForDoorStatus, which is given 60 here and 120 for the close wait.
                // If isDoorOpened is still false afterwards, the call fails with no closed or
                // cancelled event.
                _autoCrib.WaitForDoorStatus(address, "DO", 60, token, ref isDoorOpened);
                if (!isDoorOpened)
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Door was not opened during OpenLocation");
                    return false;
                }
                VendingMachinesEventSource.Log.Info($"{GetName()}: Door is opened");

                // Set only during the close wait, so IsSameAddress can short-circuit repeated
                // opens of this box.
                _openedAddress = address;
                _autoCrib.WaitForDoorStatus(address, "DC", 120, token, ref isDoorOpened);
                // Cleared only if no later open has replaced it with another box's address
                // meanwhile.
                if (_openedAddress == address)
                {
                    _openedAddress = null;
                }
                // The final event depends on cancellation, not on what the close wait saw: a later
                // open or lock request during the wait yields LocationCancelled.
                if (tokenSource.IsCancellationRequested)
                {
                    FireEvent(@event, EventType.LocationCancelled);
                }
                else
                {
                    FireEvent(@event, EventType.LocationClosed);
                }
                _latestItemId = null;

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including address validation, is logged and reported as
                // OpenLocationFailed with the exception message.
                VendingMachinesEventSource.Log.Failure($"{GetName()}: {ex}");

                ErrorToken = "OpenLocationFailed";
                ErrorDescription = $"Error when opening {GetName()} location '{@event?.HardwareAddress}': {ex.Message}";
                return false;
            }
        }

        private bool IsSameAddress(string address)
        {
            return !string.IsNullOrEmpty(_openedAddress) && _openedAddress == address;
        }

        private bool LockLocation(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for lock for '" + @event.HardwareAddress + "' (location: " + @event.Location);
            // Locking sends nothing to the device; it only cancels a pending door wait in
            // OpenLocation.
            SetCancelRequired();
            return true;
        }

        private bool CancelPickMany(EventParams @event)
        {
            VendingMachinesEventSource.Log.Info(GetName() + ": Request for Cancel PickMany (hwAddress: " + @event.HardwareAddress + ", location: " + @event.Location + ")");
            // Cancelling a pick is handled exactly as a lock.
            LockLocation(@event);
            return true;
        }

        private bool RetrieveDoorStatus()
        {
            // This is the only method that takes _sync, so overlapping status queries are
            // serialized but opens are not.
            lock (_sync)
            {
                _autoCrib.RDS();
                // Only a reply containing RDS DO counts as open; anything else, including an error
                // reply, raises DoorStatusClosed.
                var isOpened = _autoCrib.Responses.CheckForCodes("RDS DO");
                FireEvent(new EventParams(),
                    isOpened ? EventType.DoorStatusOpen : EventType.DoorStatusClosed);
                return true;
            }
        }

        private void DiscoverBoxes()
        {
            var response = _autoCrib.DSC();
            // Calls the base overload directly, so this event is not logged by the wrapper below.
            FireEvent(EventType.DiscoveringDevices, new EventParams { Location = response });
        }

        private void FireEvent(EventParams @event, EventType eventType)
        {
            // Forwards to the base FireEvent with the argument order swapped, then logs; @event
            // must not be null because the log reads its fields.
            FireEvent(eventType, @event);
            VendingMachinesEventSource.Log.Info($"{GetName()}: event {eventType} fired (location={@event.Location}, hw={@event.HardwareAddress}, item={@event.ItemId})");
        }
        
        private void SetCancelRequired()
        {

            // Cancel can throw, for example after the source was disposed or from a registered
            // callback. The error is logged and the caller carries on.
            try
            {
                _tokenSource?.Cancel();
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure(GetName() + ": " + ex.Message);
            }
        }

        private void DoorStatusTracker_DoorStatusChangedEvent(object sender, DoorStatusArgs e)
        {
            // Only a closing door raises an event; an opening is ignored.
            if (e.DoorIsClosed)
            {
                FireEvent(new EventParams(), EventType.DoorStatusClosed);
            }
        }

        public override void Dispose()
        {
            if (_autoCrib != null)
            {
                _autoCrib.Dispose();
            }

            _tokenSource?.Dispose();
            _openedAddress = null;
        }

        protected override string GetName()
        {
            // Host and port are included so every log line and error text identifies the device; a
            // setting without a port shows /10001.
            return $"{nameof(AutoCribAutoLockerFXAdapter)} ({ IPAddress}/{TCPPortNo}) [{ Description()}]";
        }
    }
}
