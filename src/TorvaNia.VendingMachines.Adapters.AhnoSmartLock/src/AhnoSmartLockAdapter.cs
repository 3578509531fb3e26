/*
 * Drives an Ahno smart lock cabinet over a serial port, turning pick, cancel and rescan requests
 * into latch unlocks and adapter events. OnInitialize opens or reuses one communication object per
 * COM port, applies the storage module configuration and starts a background poll loop. Unlock
 * waits for other drawers to close, then releases the drawer latch and the location latch and
 * queues the location. Every 500 ms the poll loop checks the queue and reports each location once
 * its latch locks again, its timeout passes or a cancel is requested. All port traffic is
 * serialized by locking on the per-port communication object, so adapters that share a port never
 * interleave commands.
 */
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    /// <summary>
    /// Unlocks/locks a specific locker depending on the location.
    /// </summary>
    public class AhnoSmartLockAdapter : AdapterBase
    {
        /// <summary>
        /// Created on the first initialization and reused after that; its log callback goes to
        /// LogLockerMessage.
        /// </summary>
        private AhnoSmartLock _ahno;
        /// <summary>
        /// Static and shared by every adapter instance in the process, keyed by COM port number.
        /// Each value is both the port's communication channel and, through Sync, the lock object
        /// for that port.
        /// </summary>
        internal static readonly Dictionary<short, ICommunication> _comms = new Dictionary<short, ICommunication>();
        /// <summary>
        /// Replaced on every Unlock. CancelPickMany cancels it and IsCancelRequested reads it, so
        /// one cancel affects both the drawer wait and the queued locations.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Stops the poll loop started by CheckMachineState; it is replaced on each initialization.
        /// </summary>
        private CancellationTokenSource _pollCts;
        private readonly object _generalSync = new object();
        /// <summary>
        /// Locations that have been unlocked and are waiting to lock again. Unlock adds to it and
        /// the poll loop reads and removes from it, both while holding Sync.
        /// </summary>
        private IList<ItemLocationInfo> _locationInfoListToCheck = new List<ItemLocationInfo>();

        /// <summary>
        /// Taken from settings.BoxNumber. Lock commands in Unlock and CheckLockedState send this
        /// value, not the cabinet part parsed from the location string.
        /// </summary>
        private short _cabinetId;

        /// <summary>
        /// COM port number which is used for opening connection.
        /// </summary>
        private short _comPortNo = -1;

        /// <summary>
        /// Indicates how Ahno is used (in which assembly)
        /// </summary>
        private bool _isToolAssembly;

        /// <summary>
        /// While _comPortNo is -1 (before a successful open, or after a failed one) this falls back
        /// to the instance-local _generalSync, so the lock is no longer shared with other adapters
        /// on the port.
        /// </summary>
        private object Sync => _comms.ContainsKey(_comPortNo) ? _comms[_comPortNo] : _generalSync;

        public AhnoSmartLockAdapter(bool isToolAssembly)
        {
            // Selects the adapter type name and the flag passed to pick location validation.
            _isToolAssembly = isToolAssembly;
        }

        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (_ahno == null)
            {
                _ahno = new AhnoSmartLock();
                _ahno.LogMessage = LogLockerMessage;
            }
            _cabinetId = settings.BoxNumber;

            // The first adapter on a port creates its communication object, and later adapters
            // reuse it.
            if (!_comms.ContainsKey(settings.ComPortNo))
            {
                _comms[settings.ComPortNo] = new SerialCommunication(settings.ComPortNo);
            }

            // _cabinetId was just assigned, so only the port comparison can fail here.
            // Re-initializing on the same port skips Open, while a new port opens the shared
            // channel for that port.
            if (!IsAhnoInitialized(settings))
            {
                // Set before taking the lock so that Sync resolves to the shared per-port object.
                _comPortNo = settings.ComPortNo;
                lock (Sync)
                {
                    try
                    {
                        _ahno.Open(_comms[_comPortNo]);
                    }
                    catch
                    {
                        // Resetting the port number makes IsAhnoInitialized fail on the next call.
                        // The exception still reaches the caller.
                        _comPortNo = -1;
                        throw;
                    }

                }
            }

            UpdateConfiguration(settings.StorageModules);
            // Cancels any earlier poll loop and starts a new one.
            CheckMachineState();

            VendingMachinesEventSource.Log.Info($"{GetName()} was initialized (cabinetId={_cabinetId}, comport={_comPortNo})");
            return true;
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            if (!IsAhnoInitialized(request))
                return false;

            // The base check runs only after the port and cabinet match the request.
            return base.IsInitialized(request);
        }

        private bool IsAhnoInitialized(InitializeSettings request)
        {
            return _comms.ContainsKey(request.ComPortNo)
                && _comPortNo == request.ComPortNo
                && _cabinetId == request.BoxNumber;
        }

        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, !_isToolAssembly, false, GetName());
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            EventParams eventParams = null;
            // Only these three types build event data, taken from the first pick location. Other
            // operations run with eventParams null.
            if (operationType == OperationType.CancelPicking || operationType == OperationType.PickOne || operationType == OperationType.CancelProcess)
            {
                var pickLocation = operationSettings.PickLocations.First();
                eventParams = new EventParams
                {
                    Location = pickLocation.Location,
                    LocationId = pickLocation.LocationId,
                    HardwareAddress = pickLocation.HardwareAddress,
                    Quantity = pickLocation.Quantity,
                    ItemId = pickLocation.ItemId,
                    LocationRule = pickLocation.LocationRule,
                    TransactionId = operationSettings.TransactionId
                };
            }

            switch (operationType)
            {
                case OperationType.RescanConfiguration:
                    return RescanConfiguration();

                case OperationType.PickOne:
                    // Reason is compared to "show" after ToLower, and a null Reason gives false.
                    // Show unlocks fire no pick events and no close event.
                    return Unlock(eventParams, operationSettings.Reason?.ToLower() == "show", operationSettings.GetLocationsCount());

                case OperationType.CancelPicking:
                    return ProcessCancelOperation(eventParams);

                case OperationType.CancelProcess:
                    return ProcessCancelOperation(eventParams);

                case OperationType.CheckSingle:
                case OperationType.CheckMany:
                    throw new Exception($"{GetName()}: Invalid operation - {operationType}");

                case OperationType.ExecuteSecondaryOperation:
                    return OnFinish(null, true);

                default:
                    throw new ArgumentException($"{GetName()}: Not implemented operation {nameof(operationType)}");
            }
        }

        /// <summary>
        /// Only the first pick location is unlocked. The location count only scales the relock
        /// timeout.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            var pickLocation = operationSettings.PickLocations.First();
            var eventParams = new EventParams
            {
                Location = pickLocation.Location,
                LocationId = pickLocation.LocationId,
                HardwareAddress = pickLocation.HardwareAddress,
                Quantity = pickLocation.Quantity,
                ItemId = pickLocation.ItemId,
                LocationRule = pickLocation.LocationRule,
                TransactionId = operationSettings.TransactionId
            };
            // Clears queued events before the unlock fires new ones.
            RemoveEvents();

            return Unlock(eventParams, false, operationSettings.GetLocationsCount());
        }

        /// <summary>
        /// Rescans <see cref="AhnoSmartLockAdapter"/> state.
        /// </summary>
        private bool RescanConfiguration()
        {
            try
            {
                // Returns true without starting a second discovery while one is still running for
                // the cabinet.
                if (_ahno.IsDiscoveryProcessing(_cabinetId))
                    return true;

                // Discovery holds the port lock, so unlocks and poll checks wait until it
                // finishes.
                lock (Sync)
                {
                    _ahno.RescanConfiguration(_cabinetId);
                    VendingMachinesEventSource.Log.Info($"{GetName()}: Modules discovery finished");

                    string fileName = null;
                    // The RescanConfiguration event carries the saved file path. If no drawers
                    // were found, the method falls through to the error token.
                    if (SaveDrawersConfiguration(ref fileName))
                    {
                        FireEvent(EventType.RescanConfiguration, new EventParams { Location = fileName });
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: Modules discovery has failed: {ex}");
            }

            // Reached when no drawers were found or when discovery threw.
            ErrorToken = "RescanConfigutationError";
            return false;
        }

        private bool SaveDrawersConfiguration(ref string fileName)
        {
            if (!_ahno.HasDrawers)
                return false;

            // The name has the form AhnoSmartLock_<cabinetId>_<yyMMddHHmmssff>.json in the temp
            // folder, so every rescan writes a new file.
            fileName = Path.Combine(Path.GetTempPath(),
                $"{nameof(AhnoSmartLock)}_{_cabinetId}_{DateTime.Now:yyMMddHHmmssff}.json");
            if (File.Exists(fileName))
                File.Delete(fileName);

            var discoveryResult = _ahno.SerializeDrawers();

            VendingMachinesEventSource.Log.Info($"{GetName()}: Saving Ahno Smart Lock discovery configuration '{discoveryResult}'");
            File.WriteAllText(fileName, discoveryResult);
            return true;
        }

        private void UpdateConfiguration(StorageModuleInfo[] storageModules)
        {
            // A null or empty array leaves the lock's configuration as it is.
            if (storageModules?.Any() != true)
                return;

            _ahno.UpdateConfiguration(storageModules, _cabinetId);
        }

        private bool Unlock(EventParams eventParams, bool isShowLocation, int locationsCount)
        {
            // Without a discovery result the unlock stops here and sends a General error message
            // instead of throwing.
            if (!_ahno.IsConfigurationAvailable(_cabinetId))
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: unlock failed - no discovery result is available");
                base.FireCustomEvent(eventParams, new string[] { "OperationFailedDiscoveryInProcess" }, CustomVendingMessageType.General, CustomVendingMessageSeverity.Error, null);
                return false;
            }

            // Cancels the token of the previous unlock. It does this outside the lock, so an
            // earlier Unlock still waiting for a drawer under Sync stops waiting.
            CancelPickMany(eventParams);
            lock (Sync)
            {
                try
                {
                    _cts?.Dispose();
                    // A fresh source keeps an earlier cancel from counting against this unlock.
                    _cts = new CancellationTokenSource();

                    (short cabinetId, byte drawerBoardAddress, byte column) = ParseLocation(eventParams.Location);

                    var isOpened = true;
                    var opened = _ahno.OpenedDrawers(_cabinetId, drawerBoardAddress);
                    // The method waits only when some other drawer is open and the target drawer
                    // is not. For example, with drawers {2,5} open and target 5 it goes on at
                    // once, but with {2} open and target 5 it waits.
                    if (opened != null && opened.Any() && !opened.Contains(drawerBoardAddress))
                    {
                        FireCustomEvent(eventParams, ResourceTokens.CloseDrawerToContinue, CustomVendingMessageSeverity.Warning, null);
                        // 60 seconds is passed as whole seconds; the helper turns this into 120
                        // polls of half a second each.
                        _ahno.WaitForDrawerStatus(_cabinetId, drawerBoardAddress, false, (int)TimeSpan.FromMinutes(1).TotalSeconds, _cts.Token, ref isOpened);
                        if (IsCancelRequested)
                        {
                            // A cancel during the wait ends the unlock as a success after moving
                            // on to the next event.
                            FireNextEvent();
                            return true;
                        }

                        // isOpened is still true when the wait timed out with another drawer open.
                        if (isOpened)
                        {
                            VendingMachinesEventSource.Log.Failure($"{GetName()}: Incorrect drawer is opened (opened = {string.Join(",", opened)})");
                            ErrorToken = "DrawerOpenedError";
                            return false;
                        }

                        FireCustomEvent(eventParams, null, CustomVendingMessageSeverity.Info, null);
                    }

                    // The drawer latch is released before the location latch. If either fails, the
                    // method returns false and nothing is queued.
                    if (!_ahno.UnlockLatch(_cabinetId, drawerBoardAddress, ProtocolConfig.LockIndexDrawer, 3))
                    {
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Cannot unlock drawer '{drawerBoardAddress}'");
                        return false;
                    }

                    if (!_ahno.UnlockLatch(_cabinetId, drawerBoardAddress, column, 3))
                    {
                        VendingMachinesEventSource.Log.Failure($"{GetName()}: Cannot unlock location '{drawerBoardAddress}-{column}'");
                        return false;
                    }

                    // LocationTimeout is locationsCount * 60. For example, three pick locations
                    // give 180, which is passed to IsUnlockedTimeout.
                    _locationInfoListToCheck.Add(new ItemLocationInfo
                    {
                        HardwareAddress = eventParams.HardwareAddress,
                        Location = eventParams.Location,
                        LocationId = eventParams.LocationId,
                        ItemId = eventParams.ItemId,
                        LocationRule = eventParams.LocationRule,
                        UnlockedTime = DateTimeOffset.UtcNow,
                        IsShowLocation = isShowLocation,
                        LocationTimeout = locationsCount * 60
                    });

                    // These events fire right after the latches open, before the door is closed.
                    // PickedWithCloseDoor comes later from the poll loop.
                    if (!isShowLocation)
                    {
                        FireEvent(EventType.PickSuccessful, eventParams);
                        FireEvent(EventType.PickAttempted, eventParams);
                    }
                }
                catch (Exception ex)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: unlock exception '{ex}'");
                    // Rethrown after logging, and the lock is released as the exception leaves the
                    // block.
                    throw;
                }
            }

            return true;
        }

        private bool ProcessCancelOperation(EventParams eventParams)
        {
            // The CancelPicking event is queued before the cancel is signalled.
            AddEvent(EventType.CancelPicking, eventParams);
            return CancelPickMany(eventParams);
        }

        private bool CancelPickMany(EventParams eventParams)
        {
            VendingMachinesEventSource.Log.Info($"{GetName()}: cancel requested for location '{eventParams?.Location}'");
            // Takes no lock, so it can interrupt a wait running under Sync on another thread. With
            // no earlier unlock this only logs, and it always returns true.
            _cts?.Cancel();
            return true;
        }

        private void CheckMachineState()
        {
            // Polls every 500 ms under the port lock, until the adapter is initialized again or disposed.
            _pollCts?.Cancel();
            _pollCts = new CancellationTokenSource();
            // The loop keeps its own token, so replacing _pollCts does not affect a loop that is
            // already running.
            var pollToken = _pollCts.Token;
            Task.Run(async () =>
            {
                while (!pollToken.IsCancellationRequested)
                {
                    lock (Sync)
                    {
                        // The loop walks a copy because CheckLockedState removes finished entries.
                        foreach (var locationInfo in _locationInfoListToCheck.ToList())
                        {
                            try
                            {
                                CheckLockedState(locationInfo);
                            }
                            catch (Exception ex)
                            {
                                VendingMachinesEventSource.Log.Failure($"{GetName()}: {nameof(CheckMachineState)}: {ex}");
                                // A failure on any location clears the whole queue. MachineError
                                // is fired for the location that failed.
                                _locationInfoListToCheck.Clear();

                                string token = "GetStatusError";
                                var data = null as Dictionary<string, string>;
                                // An IOException, including a write to a closed port converted by
                                // SerialCommunication.WriteBytes, is reported as a connection
                                // error, with a NAME such as "AhnoSmartLock (COM4)".
                                if (ex is System.IO.IOException)
                                {
                                    token = "CannotEstablishConnection";
                                    data = new Dictionary<string, string>
                                    {
                                        { "NAME", $"{GetAdapterType()} (COM{_comPortNo})" }
                                    };
                                }

                                FireEvent(EventType.MachineError, new EventParams
                                {
                                    ComPortNumber = _comPortNo,
                                    HardwareAddress = locationInfo.HardwareAddress,
                                    Location = locationInfo.Location,
                                    LocationId = locationInfo.LocationId,
                                    LocationRule = locationInfo.LocationRule,
                                    ItemId = locationInfo.ItemId,
                                    EventContext = Newtonsoft.Json.JsonConvert.SerializeObject(new FailureMessageContext
                                    {
                                        Token = token,
                                        Data = data
                                    })
                                });
                            }
                        }
                    }

                    // The delay runs outside the lock so that unlocks and rescans can use the port
                    // between polls.
                    await Task.Delay(500);
                }
            });
        }

        private void CheckLockedState(ItemLocationInfo locationInfo)
        {
            var location = ParseLocation(locationInfo.Location);
            // A location is finished when its latch is locked again, its timeout has passed, or a
            // cancel was requested.
            if (_ahno.IsLatchLocked(_cabinetId, location.drawerBoardAddress, location.column)
                || locationInfo.IsUnlockedTimeout(locationInfo.LocationTimeout) || IsCancelRequested)
            {
                if (locationInfo.IsUnlockedTimeout(locationInfo.LocationTimeout))
                {
                    VendingMachinesEventSource.Log.Info($"{GetName()}: location timeout occured");
                }
                _locationInfoListToCheck.Remove(locationInfo);

                if (!locationInfo.IsShowLocation)
                {
                    // A timeout without a cancel is also reported as PickedWithCloseDoor.
                    var eventType = !IsCancelRequested ? EventType.PickedWithCloseDoor : EventType.CancelPicking;
                    FireEvent(eventType, new EventParams
                    {
                        Location = locationInfo.Location,
                        LocationId = locationInfo.LocationId,
                        ItemId = locationInfo.ItemId,
                        LocationRule = locationInfo.LocationRule,
                        HardwareAddress = locationInfo.HardwareAddress
                    });
                }
            }
            else if (_ahno.IsLatchLocked(_cabinetId, location.drawerBoardAddress, ProtocolConfig.LockIndexDrawer))
            {
                VendingMachinesEventSource.Log.Info($"{GetName()}: reopening of drawer '{location.drawerBoardAddress}'");

                // Reopen latch
                _ahno.UnlockLatch(_cabinetId, location.drawerBoardAddress, ProtocolConfig.LockIndexDrawer, 0);
            }
        }

        /// <summary>
        /// False before the first unlock, when no source exists yet.
        /// </summary>
        private bool IsCancelRequested => _cts?.IsCancellationRequested ?? false;

        /// <summary>
        /// Validates row and column from item key.
        /// </summary>
        /// <param name="location">E.g. 1-14-2 (CabinetId-DrawerAddress-Column)</param>
        private (short cabinetId, byte drawerBoardAddress, byte column) ParseLocation(string location)
        {
            if (string.IsNullOrWhiteSpace(location))
            {
                throw new ArgumentException($"{GetName()}: invalid location", nameof(location));
            }

            // For example, "1-14-2" gives cabinet 1, drawer 14 and column 2. Text that is not
            // numeric or is too large, such as "1-300-2", makes Convert throw before the range
            // checks run.
            var splittedLocation = location.Split('-');
            if (splittedLocation.Length != 3)
            {
                throw new ArgumentException($"{GetName()}: invalid location", nameof(location));
            }

            var cabinetId = Convert.ToInt16(splittedLocation[0]);
            // The allowed ranges are cabinet 0..31, drawer 1..MaxBoardDrawerAddress (16) and
            // column 1..MaxLockIndexLocation (20).
            if (cabinetId < 0 || cabinetId > 31)
            {
                throw new ArgumentOutOfRangeException($"{GetName()}: invalid cabinetId", nameof(location));
            }

            var drawerAddress = Convert.ToByte(splittedLocation[1]);
            if (drawerAddress < 1 || drawerAddress > ProtocolConfig.MaxBoardDrawerAddress)
            {
                throw new ArgumentOutOfRangeException($"{GetName()}: invalid drawerAddress", nameof(location));
            }

            var position = Convert.ToByte(splittedLocation[2]);
            if (position < 1 || position > ProtocolConfig.MaxLockIndexLocation)
            {
                throw new ArgumentOutOfRangeException($"{GetName()}: invalid column", nameof(location));
            }
            return (cabinetId, drawerAddress, position);
        }

        private void FireCustomEvent(EventParams @event, string token,
            CustomVendingMessageSeverity severity = CustomVendingMessageSeverity.Info,
            Tuple<string, string>[] data = null)
        {
            // Wraps the single token as an Operation-type custom message.
            FireCustomEvent(@event, new string[] { token }, CustomVendingMessageType.Operation, severity, data);
        }

        public override void Dispose()
        {
            // Stops the poll loop and disposes the unlock token. The shared port object in _comms
            // is not closed here.
            _pollCts?.Cancel();
            _cts?.Dispose();
        }

        private void LogLockerMessage(string message, bool isError)
        {
            string statement = $"{GetName()}: " + message;
            if (isError)
                VendingMachinesEventSource.Log.Failure(statement);
            else
                VendingMachinesEventSource.Log.Info(statement);
        }

        /// <summary>
        /// Produces text such as "AhnoSmartLockTool [&lt;description&gt;]", used as the prefix for
        /// log messages.
        /// </summary>
        protected override string GetName() => GetAdapterType() + " [" + Description() + "]";
        private string GetAdapterType()
        {
            return _isToolAssembly ? AdapterType.AhnoSmartLockTool.ToString() : AdapterType.AhnoSmartLock.ToString();
        }
    }
}
