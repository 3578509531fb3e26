/*
 * Drives lockable drawer units through an ICommandHandler, chosen as remote or local from
 * settings, and reports picking events through the base adapter. Unlock sends the command and adds
 * the location to a watch list, which never holds more than one entry. A loop started by
 * OnInitialize polls watched locations every 200 ms, firing an opened event once, then a closed or
 * locked event when the unit reports locked, and drops the entry. The list and the last status
 * reply are shared by that loop and callers, so both are used only under _syncRoot, whose
 * reentrancy lets the poller run status queries while holding it.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista
{
    public class ListaAdapter : AdapterBase
    {
        private bool _isInitialized;
        private const byte LEC_ID_NONE = 201;
        private const byte LEC_ID_ALL = 255;
        /// <summary>
        /// Locations that were unlocked and are waiting for a locked report. Unlock adds entries;
        /// CheckLockedState and Lock remove them. Guarded by _syncRoot.
        /// </summary>
        private IList<ItemLocationInfo> _locationInfoListToCheck = new List<ItemLocationInfo>();
        /// <summary>
        /// Reply of the latest GetStatus attempt. TryCommand replaces it on every attempt, and it
        /// is read right afterwards under the same lock. IsLockedOrOpened calls made inside
        /// TryCommand also overwrite it.
        /// </summary>
        private Status _status;
        private ICommandHandler _commandHandler;
        /// <summary>
        /// Dispose cancels this token to end the polling loop.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private object _syncRoot = new object();

        public IVendingMachineLogger Logger { get; set; }

        /// <summary>
        /// The body runs only until it succeeds once. A failed version query returns false before
        /// the flag is set, so the next call retries and no polling loop starts. Setting the flag
        /// keeps later calls from starting a second loop.
        /// </summary>
        protected override bool OnInitialize(InitializeSettings settings)
        {
            if (!_isInitialized)
            {
                base.OnInitialize(settings);
                _commandHandler = VendingMachinesSettings.Instance.Lista.UseRemoteHandler
                    ? (ICommandHandler)new RemoteCommandHandler(GetName())
                    : (ICommandHandler)new LocalCommandHandler(GetName());

                VendingMachinesEventSource.Log.Info("Using '" + _commandHandler.GetType().Name + "' for " + GetName());

                ClearComCache(settings.ComPortNo);

                if (!_commandHandler.GetVersion())
                {
                    return false;
                }

                VendingMachinesEventSource.Log.StartingLockCheckingTask(GetName());

                // Starts the polling loop, which runs until Dispose cancels _cts.
                CheckMachineState();

                _isInitialized = true;
                VendingMachinesEventSource.Log.Info($"{GetName()} is initialized with COM Port:{settings.ComPortNo}");
            }

            return true;
        }

        /// <summary>
        /// Returns false until OnInitialize has completed once, then defers to the base check.
        /// </summary>
        public override bool IsInitialized(InitializeSettings request)
        {
            if (!_isInitialized)
            {
                return false;
            }

            return base.IsInitialized(request);
        }

        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, false, GetName());
        }

        /// <summary>
        /// After validation, acts only on the first pick location; any further entries are ignored.
        /// </summary>
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            var pickLocation = operationSettings.PickLocations.First();

            switch (operationType)
            {
                case OperationType.Unlock:
                    return Unlock(operationSettings.ComPortNumber, pickLocation.HardwareAddress, pickLocation.Location, pickLocation.ItemId, pickLocation.LocationId, pickLocation.LocationRule);
                case OperationType.Lock:
                    // Lock has already removed any watch-list entry. This path adds the
                    // LockedPickingLocation event on success.
                    var ok = Lock(operationSettings.ComPortNumber, pickLocation.HardwareAddress, pickLocation.Location);
                    if (ok)
                    {
                        FireEvent(EventType.LockedPickingLocation, new EventParams()
                        {
                            Location = pickLocation.Location,
                            LocationId = pickLocation.LocationId,
                            ItemId = pickLocation.ItemId,
                            LocationRule = pickLocation.LocationRule,
                            HardwareAddress = pickLocation.HardwareAddress
                        });
                    }

                    return ok;
                case OperationType.CancelPickMany:
                    return CancelPickMany();
                case OperationType.OpenDoors:
                    // OpenDoors and OpenRolo always throw here, as does any value not listed.
                    throw new Exception(GetName() + ": Invalid operation - OpenDoors");
                case OperationType.OpenRolo:
                    throw new Exception(GetName() + ": Invalid operation - OpenRolo");
                case OperationType.Finish:
                    return OnFinish();
                default:
                    throw new ArgumentNullException(GetName() + " Invalid argument " + nameof(operationType));
            }
        }

        /// <summary>
        /// Relocks the single watched location, if there is one, and fires LockedPickingLocation.
        /// Returns false when nothing is watched or the lock command still fails after its retries.
        /// Lock removes the entry, so the poller will not report it again.
        /// </summary>
        private bool CancelPickMany()
        {
            lock (_syncRoot)
            {
                var li = _locationInfoListToCheck.FirstOrDefault();

                if (li != null)
                {
                    if (Lock(li.ComPortNumber, li.HardwareAddress, li.Location))
                    {
                        FireEvent(EventType.LockedPickingLocation, new EventParams()
                        {
                            Location = li.Location,
                            LocationId = li.LocationId,
                            ItemId = li.ItemId,
                            LocationRule = li.LocationRule,
                            HardwareAddress = li.HardwareAddress
                        });

                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same as PerformOperation with Unlock: only the first pick location is unlocked.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            var pickLocation = operationSettings.PickLocations.ElementAt(0);

            return Unlock(operationSettings.ComPortNumber, pickLocation.HardwareAddress, pickLocation.Location, pickLocation.ItemId, pickLocation.LocationId, pickLocation.LocationRule);
        }

        /// <summary>
        /// Only stops the polling loop, which exits after its current pass and delay.
        /// </summary>
        public override void Dispose()
        {
            _cts.Cancel();
        }

        /// <summary>
        /// Called by the poller for one watched location. The opened event fires once per unlock,
        /// tracked by WasOpened. When the unit reports locked, the entry leaves the list and
        /// ClosedPickingLocation fires if the drawer was seen open; otherwise LockedPickingLocation
        /// fires.
        /// </summary>
        private void CheckLockedState(ItemLocationInfo locationInfo)
        {
            var status = IsLockedOrOpened(locationInfo.ComPortNumber, locationInfo.HardwareAddress, locationInfo.Location);
            if (status.Opened)
            {
                if (!locationInfo.WasOpened)
                {
                    FireEvent(EventType.OpenedPickingLocation, new EventParams()
                    {
                        Location = locationInfo.Location,
                        LocationId = locationInfo.LocationId,
                        ItemId = locationInfo.ItemId,
                        LocationRule = locationInfo.LocationRule,
                        HardwareAddress = locationInfo.HardwareAddress,
                        ComPortNumber = locationInfo.ComPortNumber
                    });
                }

                locationInfo.WasOpened = true;
            }

            if (status.Locked)
            {
                _locationInfoListToCheck.Remove(locationInfo);
                Logger?.Info("Location is locked");
                VendingMachinesEventSource.Log.LocationLocked(GetName(), locationInfo.HardwareAddress, locationInfo.Location);

                EventType eventType;

                if (!locationInfo.WasOpened)
                {
                    var now = DateTimeOffset.UtcNow;

                    // Unlock sets UnlockedTime on every entry it adds, so Value is present.
                    // Example: unlocked at t=0 and found locked at t=3 s without ever reporting
                    // open gives 3, under 5, so OpenDrawerFailed fires before the locked event.
                    // Found locked at t=8 s, only the locked event fires.
                    var diff = now.Subtract(locationInfo.UnlockedTime.Value).TotalSeconds;
                    if (diff < 5)
                    {
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: error when opening drawer for location '{locationInfo.HardwareAddress}:{locationInfo.Location}' (location '{locationInfo.HardwareAddress}:{locationInfo.Location}' has no opened status detected)");

                        FireCustomEvent(new EventParams()
                        {
                            Location = locationInfo.Location,
                            LocationId = locationInfo.LocationId,
                            HardwareAddress = locationInfo.HardwareAddress,
                            ItemId = locationInfo.ItemId,
                            LocationRule = locationInfo.LocationRule
                        },
                        "OpenDrawerFailed");
                    }
                }

                eventType = locationInfo.WasOpened ? EventType.ClosedPickingLocation : EventType.LockedPickingLocation;

                FireEvent(eventType, new EventParams()
                {
                    Location = locationInfo.Location,
                    LocationId = locationInfo.LocationId,
                    ItemId = locationInfo.ItemId,
                    LocationRule = locationInfo.LocationRule,
                    HardwareAddress = locationInfo.HardwareAddress,
                    ComPortNumber = locationInfo.ComPortNumber
                });
            }
        }

        /// <summary>
        /// Starts a loop on the thread pool that nothing awaits. Each pass holds _syncRoot for the
        /// whole sweep, so Unlock and Lock wait for at most one sweep. An exception for one
        /// location is logged, and the remaining locations are still checked.
        /// </summary>
        private void CheckMachineState()
        {
            Task.Run(async () =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    lock (_syncRoot)
                    {
                        // Iterates a copy because CheckLockedState removes entries from the live
                        // list during the sweep.
                        var liCopy = _locationInfoListToCheck.ToList();

                        foreach (var li in liCopy)
                        {
                            try
                            {
                                CheckLockedState(li);
                            }
                            catch (Exception ex)
                            {
                                VendingMachinesEventSource.Log.Failure($"{GetName()}: Lista adapter failure: {ex}");
                            }
                        }
                    }

                    // The delay runs outside the lock, so callers can get the lock between passes.
                    await Task.Delay(TimeSpan.FromMilliseconds(200)).ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        /// If the same port, address and location is already watched, returns true without sending
        /// a command. Otherwise refuses while another location is watched, waits for pending work
        /// to clear, then sends the unlock with retries. Only a successful unlock adds the entry
        /// the poller watches.
        /// </summary>
        private bool Unlock(short comPortNumber, string hardwareAddress, string location, string itemId = null, string locationId = null, string locationRule = null)
        {
            Initialize(new InitializeSettings { ComPortNo = comPortNumber });

            lock (_syncRoot)
            {
                var existingLocationInfo = _locationInfoListToCheck.FirstOrDefault(x => x.ComPortNumber == comPortNumber && x.HardwareAddress == hardwareAddress && x.Location == location);
                if (existingLocationInfo != null)
                {
                    // Resetting WasOpened lets the poller report the drawer opening again for this
                    // repeated unlock.
                    existingLocationInfo.WasOpened = false;
                    FireEvent(EventType.UnlockedPickingLocation, new EventParams() { Location = location, LocationId = locationId, ItemId = itemId, LocationRule = locationRule, HardwareAddress = hardwareAddress, ComPortNumber = comPortNumber });
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Location '{location}' is already opened");

                    return true;
                }

                // Only one an be unlocked at a time
                if (_locationInfoListToCheck.Any())
                {
                    VendingMachinesEventSource.Log.AnotherLocationOpened(GetName());
                    return false;
                }

                try
                {
                    bool getStatus;

                    // First need to check if this is already unlocked
                    do
                    {
                        // Repeats until a status attempt fails or the unit reports Pending as 0.
                        // Each round can itself be up to three attempts in TryCommand.
                        getStatus = TryCommand(CommandEnum.GetStatus, hardwareAddress, location, comPortNumber);
                    }
                    while (getStatus && _status.Pending != 0);

                    var unlocked = TryCommand(CommandEnum.Unlock, hardwareAddress, location, comPortNumber);

                    if (!unlocked)
                    {
                        // An existing ErrorToken is kept; the generic token and description are
                        // set only when it is empty.
                        if (string.IsNullOrEmpty(ErrorToken))
                        {
                            ErrorToken = "OpenDrawerFailed";
                            ErrorDescription = $"Error when opening {GetName()} drawer for location '{location}'.";
                        }

                        return false;
                    }

                    _locationInfoListToCheck.Add(new ItemLocationInfo { ComPortNumber = comPortNumber, HardwareAddress = hardwareAddress, Location = location, LocationId = locationId, ItemId = itemId, LocationRule = locationRule, UnlockedTime = DateTimeOffset.UtcNow, });
                    FireEvent(EventType.UnlockedPickingLocation, new EventParams() { Location = location, LocationId = locationId, ItemId = itemId, LocationRule = locationRule, HardwareAddress = hardwareAddress, ComPortNumber = comPortNumber });

                    return unlocked;
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Lista adapter failure: {ex}");
                    throw;
                }
            }
        }

        /// <summary>
        /// Polls status until nothing is pending, then classifies the reply. System OK with Unit
        /// OPENED is opened; System OK with Unit LOCKED is locked. A failed query, or any other
        /// combination such as UNLOCKED, returns neither, which leaves a watched entry in the list.
        /// </summary>
        private (bool Locked, bool Opened) IsLockedOrOpened(short comPortNumber, string hardwareAddress, string location)
        {
            Initialize(new InitializeSettings { ComPortNo = comPortNumber });

            lock (_syncRoot)
            {
                bool getStatus;

                // First need to check if this is already unlocked
                do
                {
                    getStatus = TryCommand(CommandEnum.GetStatus, hardwareAddress, location, comPortNumber);
                }
                while (getStatus && _status.Pending != 0);

                if (!getStatus)
                {
                    return (false, false);
                }

                VendingMachinesEventSource.Log.Info(GetName() + ": " + _status.Description());

                if (_status.System == LEC.OK && _status.Unit == LEC.OPENED)
                {
                    return (Locked: false, Opened: true);
                }

                // A successful status after the loop already has Pending at 0, so this test
                // depends only on System and Unit.
                if (_status.Pending == 0 && _status.System == LEC.OK && _status.Unit == LEC.LOCKED)
                {
                    return (Locked: true, Opened: false);
                }

                return (false, false);
            }
        }

        /// <summary>
        /// tries counts retries, not attempts. The loop runs at most tries + 1 times, and values
        /// below 1 become 1. With the defaults 2 and 200, a failing command makes 3 attempts,
        /// sleeping 200 ms and then 400 ms between them and not after the last. Thread.Sleep blocks
        /// the caller, and every caller here holds _syncRoot.
        /// </summary>
        private bool TryCommand(CommandEnum command, string hardwareAddress, string location, short comPortNumber, int tries = 2, int delay = 200)
        {
            if (tries < 1)
            {
                tries = 1;
            }

            var result = false;

            for (var i = 0; i <= tries; i++)
            {
                Logger?.Info($"{GetName()} TryCommand: {command}, hw address: {hardwareAddress}, location: {location}, com port: {comPortNumber}, retry: {i + 1}");
                VendingMachinesEventSource.Log.Info($"{GetName()} TryCommand: {command}, hw address: {hardwareAddress}, location: {location}, com port: {comPortNumber}, retry: {i + 1}");

                switch (command)
                {
                    case CommandEnum.GetStatus:
                        // Each attempt gets a fresh Status, so a failed attempt cannot leave
                        // values from an earlier reply; the handler fills it by ref.
                        _status = new Status();
                        result = _commandHandler.GetStatus(hardwareAddress, location, comPortNumber, ref _status);
                        break;
                    case CommandEnum.Unlock:
                        var unlockResult = _commandHandler.Unlock(hardwareAddress, location, comPortNumber);
                        result = unlockResult.IsSucceeded;

                        // A busy unlock whose drawer already reports open counts as success. The
                        // status query inside replaces _status and can retry on its own.
                        if (!unlockResult.IsSucceeded && unlockResult.Error == LEC.ErrorBusy && IsLockedOrOpened(comPortNumber, hardwareAddress, location).Opened)
                        {
                            result = true;
                        }

                        break;
                    case CommandEnum.Lock:
                        result = _commandHandler.Lock(hardwareAddress, location, comPortNumber);
                        break;
                    default:
                        throw new Exception($"{GetName()} Unknown Lista command '{command}'");
                }

                if (result)
                {
                    break;
                }

                VendingMachinesEventSource.Log.Failure($"{GetName()}: error calling {command} ({hardwareAddress}-{location})");

                if (i < tries)
                {
                    Thread.Sleep(delay * (i + 1));
                }
            }

            return result;
        }

        private bool Lock(short comPortNumber, string hardwareAddress, string location)
        {
            Initialize(new InitializeSettings { ComPortNo = comPortNumber });
            lock (_syncRoot)
            {
                try
                {
                    if (!TryCommand(CommandEnum.Lock, hardwareAddress, location, comPortNumber))
                    {
                        return false;
                    }
                    // The entry is removed only after the lock command succeeds, so after a failed
                    // lock the poller keeps watching the location.
                    var existingLocationInfo = _locationInfoListToCheck?.FirstOrDefault(l => l.ComPortNumber == comPortNumber && l.HardwareAddress == hardwareAddress && l.Location == location);

                    if (existingLocationInfo != null)
                    {
                        _locationInfoListToCheck.Remove(existingLocationInfo);
                        var hw = existingLocationInfo.HardwareAddress;
                        var loc = existingLocationInfo.Location;
                        VendingMachinesEventSource.Log.LocationLocked(GetName(), hw, loc);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Lista adapter failure: {ex}");
                    throw;
                }
            }
        }

        /// <summary>
        /// Wraps the single token in the array the base overload takes.
        /// </summary>
        private void FireCustomEvent(EventParams evnt, string token)
        {
            base.FireCustomEvent(evnt, new[] { token });
        }

        /// <summary>
        /// Builds the log prefix from CustomerId and the non-empty parts of the adapter name,
        /// DeviceId and StorageDeviceId. Example: CustomerId C1, DeviceId D2 and an empty
        /// StorageDeviceId give "[C1:ListaAdapter/D2]".
        /// </summary>
        protected override string GetName()
        {
            return $"[{CustomerId}:{string.Join("/", new[] { nameof(ListaAdapter) , DeviceId, StorageDeviceId}.Where(x => !string.IsNullOrEmpty(x)))}]";
        }
    }
}
