/*
 * Drives a cabinet of drawers and compartments through the LECLibraryFacade API: it connects,
 * discovers the hardware, keeps a drawer configuration, and runs lock, unlock, LED and status
 * commands. Connect stores the cabinet key and registers event callbacks. Every later call stamps
 * that key into the shared handle before it talks to the library. Drawer open/close events update
 * the cached statuses and briefly hold back new commands through a shared wait handle. Each
 * hardware command checks its ids against the configured drawer list, which comes from
 * UpdateConfiguration or SaveConfiguration, and goes through RetrayHandler with a fixed retry
 * count and pause.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.VendingMachines;
using TorvaNia.VendingMachines.Adapters.Lista2023.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    internal class Lista2023
    {
        /// <summary>
        /// Receives every log line; the bool is true for errors (LogError) and false for
        /// information (LogInfo).
        /// </summary>
        private Action<string, bool> _logMessage;

        /// <summary>
        /// Passed by ref to each library call, so each method writes _cabinetKey into it first and
        /// the call always addresses the connected cabinet.
        /// </summary>
        private LECLibraryFacade.LECEntityHandle _cabinetHandler;
        private Cabinet _cabinet;
        /// <summary>
        /// Captured from the handle after a successful Connect and reused by every later call.
        /// </summary>
        private uint _cabinetKey;
        private Lista2023Actions _actions;
        /// <summary>
        /// Set only by a successful Connect; cleared by Disconnect and by the "cabinet
        /// disconnected" info event, which makes the next Connect reconnect.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Held in fields so the delegates given to the library stay referenced by this object
        /// after registration.
        /// </summary>
        private LECLibraryFacade.LECCabinetInfoCallbackType _cabinetInfoCallback;
        private LECLibraryFacade.LECInfoEventCallbackType _infoEventCallback;
        private LECLibraryFacade.LECBasicEventCallbackType _basicEventCallback;

        public string IPAddress { get; set; }
        public int PortNo { get; set; }
        public const int ColorOff = 0; //  Black
        public bool IsWaiting;

        /// <summary>
        /// Cached open/closed state per drawer id, filled by InitialDrawerResetAsync and by basic
        /// events; the status queries read it without contacting hardware.
        /// </summary>
        private DrawerStatuses _drawerStatuses = new DrawerStatuses();
        /// <summary>
        /// Configured drawers; every command validates its drawer id against this list.
        /// </summary>
        private List<DrawerInfo> _drawers = new List<DrawerInfo>();
        /// <summary>
        /// Starts signalled. A basic event resets it and a background task sets it again 1 s later,
        /// so commands pause while drawer events arrive.
        /// </summary>
        private ManualResetEvent _eventWait = new ManualResetEvent(true);
        /// <summary>
        /// One stopwatch shared by the commands, used only to report elapsed time in their logs.
        /// </summary>
        private Stopwatch _watch = new Stopwatch();

        /// <summary>
        /// Initializes a new instance of the <see cref="Lista2023"/> class.
        /// </summary>
        /// <param name="logAction">The log action.</param>
        public Lista2023(Action<string, bool> logAction)
        {
            _logMessage = logAction;
            // The helper gets the same log sink, so its messages and this class's messages go to
            // one place.
            _actions = new Lista2023Actions();
            _actions.LogMessage = logAction;
        }

        /// <summary>
        /// Discovers the modules asynchronous.
        /// </summary>
        public async Task DiscoverModulesAsync()
        {
            // Cleared so that IsDiscoverySuccessfull only sees log entries produced by this
            // discovery run.
            Entity.Logs.Clear();
            _drawers.Clear();

            // Stamp the stored key into the handle before the library reads it.
            _cabinetHandler.cabinetKey = _cabinetKey;
            // Runs when the library delivers cabinet info. A non-zero code only logs and leaves
            // _cabinet unchanged; otherwise the cabinet is built and asked to fetch its child
            // info.
            _cabinetInfoCallback =
                (context, returnCode, info) =>
                {
                    if (returnCode != 0)
                    {
                        LogError($"GetCabinetInfo failed with code {returnCode}");
                        return;
                    }

                    _cabinet = new Cabinet(_cabinetHandler, info);
                    _cabinet.FetchChildrenInfo();
                    // The ?. chain reports 0 backplanes instead of throwing if either part is
                    // null.
                    LogInfo($"Cabinet created (key = {_cabinetKey}), backplanes count = {_cabinet?.backplanes?.Count() ?? 0}");
                };

            // A non-zero result means the request itself was refused, so no callback will come and
            // waiting would be pointless.
            var result = LECLibraryFacade.LECGetCabinetInfo(ref _cabinetHandler, IntPtr.Zero, _cabinetInfoCallback);
            if (result != 0)
            {
                LogError($"GetCabinetInfo failed with result {result}");
                return;
            }

            // Discovery gets a 120-second deadline measured from here.
            var start = DateTime.Now;
            var finish = start.AddSeconds(120);

            while (true)
            {
                // Polls every 3 s, so a discovery that never finishes is checked about 40 times
                // before the timeout is logged.
                await Task.Delay(TimeSpan.FromSeconds(3));

                LogInfo("discovery check ...");
                foreach (var x in Entity.Logs)
                {
                    LogInfo(x.ToString());
                }

                // The info callback clears _isConnected on disconnection, which ends the wait
                // early.
                if (!_isConnected)
                {
                    LogError("Discovery failure - cabinet disconnection");
                    break;
                }

                // Keeps polling while unfinished and before the deadline. After the deadline it
                // logs a timeout and falls through to the break, just like a finished discovery.
                if (!IsDiscovered())
                {
                    if (DateTime.Now <= finish)
                        continue;

                    LogError("Discovery timeout");
                }

                break;
            }

            // Dumps all collected discovery log entries once, whatever the outcome.
            LogInfo("DiscoveryLog:");
            foreach (var item in Entity.Logs)
            {
                LogInfo(item.ToString());
            }
        }

        /// <summary>
        /// Determines whether [is discovered].
        /// </summary>
        /// <returns>true if this cabinet is discovered, false otherwise.</returns>
        public bool IsDiscovered()
        {
            // False while _cabinet is null, which covers both before the info callback and after a
            // disconnect event.
            return _cabinet?.IsDiscoveryFinished() == true;
        }

        /// <summary>
        /// Determines whether [is discovery successfull].
        /// </summary>
        /// <returns>true if successfull discovered, false otherwise.</returns>
        public bool IsDiscoverySuccessfull()
        {
            // Success also needs an empty Entity.Logs, so any entry logged during discovery counts
            // as a failure.
            return IsDiscovered() && !Entity.Logs.Any();
        }

        /// <summary>
        /// Determines whether [is configuraion available].
        /// </summary>
        /// <returns>true if configuration is available, false otherwise.</returns>
        public bool IsConfigurationAvailable()
        {
            // A configuration exists as soon as at least one drawer is in the list.
            return _drawers.Any();
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="storageModules">Changed storage modules</param>
        public void UpdateConfiguration(StorageModuleInfo[] storageModules)
        {
            // A null or empty array leaves the configuration as it is; it does not remove all
            // drawers.
            if (storageModules?.Any() != true)
                return;

            // append new, then update data
            foreach (var item in storageModules)
            {
                // Ids must parse as a byte; a non-numeric id or one above 255 throws, and the
                // items before it stay applied.
                var drawerId = byte.Parse(item.Id);
                var drawer = FingDrawer(drawerId);

                if (drawer == null)
                {
                    // A new drawer gets only id, control flag and compartment count; Height and
                    // LED fields keep their defaults.
                    _drawers.Add(new DrawerInfo { Id = drawerId, IsControlled = item.IsControlled, Compartments = item.LocationsCount });
                    continue;
                }

                drawer.IsControlled = item.IsControlled;
                drawer.Compartments = item.LocationsCount;
            }

            // remove old
            foreach (var drawer in _drawers.ToArray())
            {
                // Iterates a ToArray snapshot so removal is allowed. For example, drawers {1,2,3}
                // against modules {1,3} removes drawer 2 and its cached status.
                if (!storageModules.Any(x => byte.Parse(x.Id) == drawer.Id))
                {
                    _drawerStatuses.Remove(drawer.Id);
                    _drawers.Remove(drawer);
                }
            }
        }

        /// <summary>
        /// Saves the configuration, when Discovering finished.
        /// </summary>
        public bool SaveConfiguration(ref string fileName)
        {
            // Requires a cabinet from discovery; a disconnect event sets _cabinet to null.
            if (_cabinet == null)
            {
                LogError("No cabinet available");
                return false;
            }

            // A temp-folder name stamped to hundredths of a second; the path is handed back to the
            // caller through the ref parameter.
            fileName = Path.Combine(Path.GetTempPath(), $"Lista2023_{DateTime.Now:yyMMddHHmmssff}.json");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // Appends one drawer per backplane. IsControlled is the inverse of isIntelligent, and
            // a backplane without a drawer counts as 1 compartment.
            foreach (var item in _cabinet.backplanes)
            {
                _drawers.Add(new DrawerInfo
                {
                    Id = item.Handle.lecIdentifier,
                    IsControlled = !item.isIntelligent,
                    Height = item.height,
                    Leds = item.leds,
                    Led1 = item.led1,
                    Compartments = item.drawer?.ActiveCompartmentsCount() ?? 1,
                });
            }

            if (_drawers.Count() == 0)
            {
                LogError("No drawers available");
                return false;
            }

            // The same JSON is logged and written, so the log shows exactly what the file holds.
            var content = JsonConvert.SerializeObject(_drawers);
            LogInfo($"Discovering finished with configuration '{content}'");
            File.WriteAllText(fileName, content);

            return true;
        }

        /// <summary>
        /// Drawers the unlock.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        public async Task UnlockDrawerAsync(byte drawerNo)
        {
            try
            {
                // Waits at most 5 s for the event pause to end; the result is not checked, so the
                // command goes ahead after the timeout.
                _eventWait.WaitOne(TimeSpan.FromSeconds(5));
                // A validation exception is caught below and logged, so the caller sees no error
                // from this method.
                ValidateHardwareId(drawerNo);
                Connect();

                LogInfo($"Unlock drawer {drawerNo} starts ...");

                _watch.Restart();
                _cabinetHandler.cabinetKey = _cabinetKey;

                // Up to 3 tries with 200 ms between them. Position 0 marks the drawer-level call,
                // a value ValidateHardwareId rejects for compartments.
                var result = await RetrayHandler
                    .TryCommand(retry: 3, sleepMilliseconds: 200, action: () => _actions.UnlockEntityAsync(_cabinetHandler, drawerNo, 0), log: _logMessage, name: nameof(UnlockDrawerAsync))
                    .ConfigureAwait(false);

                _watch.Stop();
                LogInfo($"Unlock drawer {drawerNo} with result '{result}' (elapsed: {_watch.Elapsed})");
            }
            catch (Exception ex)
            {
                LogError($"Error on drawer unlock: {ex}");
            }
        }

        /// <summary>
        /// Drawers the lock.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        public async Task LockDrawerAsync(byte drawerNo)
        {
            try
            {
                // Same sequence as UnlockDrawerAsync (wait, validate, connect, stamp key, retry),
                // but calling the lock action.
                _eventWait.WaitOne(TimeSpan.FromSeconds(5));
                ValidateHardwareId(drawerNo);
                Connect();

                LogInfo($"Lock drawer {drawerNo} starts ...");

                _watch.Restart();
                _cabinetHandler.cabinetKey = _cabinetKey;

                var result = await RetrayHandler
                    .TryCommand(retry: 3, sleepMilliseconds: 200, action: () => _actions.LockEntityAsync(_cabinetHandler, drawerNo, 0), log: _logMessage, name: nameof(LockDrawerAsync))
                    .ConfigureAwait(false);

                _watch.Stop();
                LogInfo($"Lock drawer {drawerNo} with result '{result}' (elapsed: {_watch.Elapsed})");
            }
            catch (Exception ex)
            {
                LogError($"Error on drawer lock: {ex}");
            }
        }

        /// <summary>
        /// Compartment unlock.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <param name="position">The position.</param>
        public async Task<bool> UnlockCompartmentAsync(byte drawerNo, byte position)
        {
            // Returns the action's result; any exception, including a failed validation, becomes
            // false after logging.
            try
            {
                _eventWait.WaitOne(TimeSpan.FromSeconds(5));
                ValidateHardwareId(drawerNo, position);
                Connect();

                LogInfo($"Unlock compartment {drawerNo}/{position} starts ...");

                _watch.Restart();
                _cabinetHandler.cabinetKey = _cabinetKey;

                var result = await RetrayHandler
                    .TryCommand(retry: 3, sleepMilliseconds: 200, action: () => _actions.UnlockEntityAsync(_cabinetHandler, drawerNo, position), log: _logMessage, name: nameof(UnlockCompartmentAsync))
                    .ConfigureAwait(false);

                _watch.Stop();
                LogInfo($"Unlock compartment {drawerNo}/{position} with result '{result}' (elapsed: {_watch.Elapsed})");
                return result;
            }
            catch (Exception ex)
            {
                LogError($"Error on compartment unlock: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Compartment lock.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <param name="position">The position.</param>
        public async Task<bool> LockCompartmentAsync(byte drawerNo, byte position)
        {
            // Mirrors UnlockCompartmentAsync with the lock action; exceptions are logged and
            // turned into false.
            try
            {
                _eventWait.WaitOne(TimeSpan.FromSeconds(5));
                ValidateHardwareId(drawerNo, position);
                Connect();

                LogInfo($"Lock compartment {drawerNo}/{position} starts ...");

                _watch.Restart();
                _cabinetHandler.cabinetKey = _cabinetKey;

                var result = await RetrayHandler
                    .TryCommand(retry: 3, sleepMilliseconds: 200, action: () => _actions.LockEntityAsync(_cabinetHandler, drawerNo, position), log: _logMessage, name: nameof(LockCompartmentAsync))
                    .ConfigureAwait(false);

                _watch.Stop();
                LogInfo($"Lock compartment {drawerNo}/{position} with result '{result}' (elapsed: {_watch.Elapsed})");
                return result;
            }
            catch (Exception ex)
            {
                LogError($"Error on compartment lock: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Sets the LE ds.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <param name="side">The side.</param>
        /// <param name="colour1">The colour1.</param>
        /// <param name="time1">The time1.</param>
        /// <param name="colour2">The colour2.</param>
        /// <param name="time2">The time2.</param>
        public async Task SetLEDsAsync(byte drawerNo, byte side, uint colour1, byte time1, uint colour2, byte time2)
        {
            // There is no try/catch here, so a validation or connection exception reaches the
            // caller.
            _eventWait.WaitOne(TimeSpan.FromSeconds(5));
            ValidateHardwareId(drawerNo);
            Connect();

            LogInfo($"Set drawer {drawerNo} (colors {colour1}:{colour2}, side {side}) LEDs starts ...");

            _cabinetHandler.cabinetKey = _cabinetKey;

            // Passes the DrawerInfo found by FingDrawer; validation has already ensured it is not
            // null.
            var result = await RetrayHandler
                .TryCommand(retry: 3, sleepMilliseconds: 200, action: () => _actions.SetLEDAsync(_cabinetHandler, FingDrawer(drawerNo), side, colour1, time1, colour2, time2), log: _logMessage, name: nameof(SetLEDsAsync))
                .ConfigureAwait(false);

            LogInfo($"Set drawer {drawerNo} (colors {colour1}:{colour2}, side {side}) LEDs with result '{result}'");
        }

        /// <summary>
        /// Gets the compartment status.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <param name="position">The position.</param>
        public async Task<CompartmentStatus> GetCompartmentStatusAsync(byte drawerNo, byte position)
        {
            // Not wrapped in try/catch, and it pauses 300 ms between its 3 tries, longer than the
            // lock commands.
            _eventWait.WaitOne(TimeSpan.FromSeconds(5));
            ValidateHardwareId(drawerNo, position);
            Connect();

            LogInfo($"Get compartment {drawerNo}/{position} status starts ...");

            _watch.Restart();
            _cabinetHandler.cabinetKey = _cabinetKey;

            var result = await RetrayHandler
                .TryCommand(retry: 3, sleepMilliseconds: 300, action: () => _actions.GetCompartmentStatusAsync(_cabinetHandler, drawerNo, position), log: _logMessage, name: nameof(GetCompartmentStatusAsync))
                .ConfigureAwait(false);

            _watch.Stop();
            LogInfo($"Get compartment {drawerNo}/{position} status: {result} (elapsed: {_watch.Elapsed})");
            return result;
        }

        /// <summary>
        /// Gets the drawers status.
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        public async Task<BackplaneStatus> GetDrawerStatusAsync(byte drawerNo)
        {
            // Same pattern as GetCompartmentStatusAsync but for a whole drawer; exceptions
            // propagate.
            _eventWait.WaitOne(TimeSpan.FromSeconds(5));
            ValidateHardwareId(drawerNo);
            Connect();

            LogInfo($"Get drawer {drawerNo} status starts ...");

            _watch.Restart();
            _cabinetHandler.cabinetKey = _cabinetKey;

            var result = await RetrayHandler
                .TryCommand(retry: 3, sleepMilliseconds: 300, action: () => _actions.GetBackplaneStatusAsync(_cabinetHandler, drawerNo), log: _logMessage, name: nameof(GetDrawerStatusAsync));

            _watch.Stop();
            LogInfo($"Get drawer {drawerNo} status: {result} (elapsed: {_watch.Elapsed})");
            return result;
        }

        /// <summary>
        /// Openeds the drawers.
        /// </summary>
        /// <returns>NUmber of all opened drawers</returns>
        public uint[] OpenedDrawers()
        {
            // Answers from the event-driven cache, not from hardware.
            return _drawerStatuses.OpenedList();
        }

        /// <summary>
        /// Determines whether [is drawer closed] [the specified drawer no].
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <returns>true if drawer is closed, false otherwise.</returns>
        public bool IsDrawerClosed(byte drawerNo)
        {
            // Reads the cached status; it is only current once an event or InitialDrawerResetAsync
            // has set it.
            return _drawerStatuses.IsClosed(drawerNo);
        }

        /// <summary>
        /// Determines whether [is drawer LDC] [the specified drawer no].
        /// </summary>
        /// <param name="drawerNo">The drawer no.</param>
        /// <returns>true if drawer LDC, false otherwise.</returns>
        public bool IsDrawerLDC(byte drawerNo)
        {
            // The drawer must be configured; otherwise FingDrawer returns null and reading the
            // property throws.
            return FingDrawer(drawerNo).IsControlled;
        }

        /// <summary>
        /// Initials the drawer reset.
        /// </summary>
        public async Task InitialDrawerResetAsync()
        {
            // Connects first, so the callbacks are registered before any status is read.
            Connect();

            foreach (var drawer in _drawers)
            {
                // Only drawers without a cached status are queried, so a repeated call skips
                // drawers that events have already reported.
                if (!_drawerStatuses.IsAvailable(drawer.Id))
                {
                    _cabinetHandler.cabinetKey = _cabinetKey;

                    // Direct calls without the retry wrapper; a null status or info just leaves
                    // the cached values unchanged.
                    var status = await _actions.GetBackplaneStatusAsync(_cabinetHandler, (int)drawer.Id);
                    if (status != null)
                    {
                        LogInfo($"Drawer status check - status='{status}' (drawer {drawer.Id})");
                        _drawerStatuses.SetStatus(drawer.Id, status.IsOpen);
                    }

                    var info = await _actions.GetBackplaneInfoAsync(_cabinetHandler, (int)drawer.Id);
                    if (info != null)
                    {
                        // Refreshes the LED fields, which UpdateConfiguration leaves at their
                        // defaults.
                        drawer.Led1 = info.Led1;
                        drawer.Leds = info.Leds;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the drawer.
        /// </summary>
        /// <param name="drawer">The drawer.</param>
        /// <returns></returns>
        private DrawerInfo FingDrawer(byte drawer)
        {
            // Returns the first drawer with that id, or null if it is not configured.
            return _drawers.FirstOrDefault(x => x.Id == drawer);
        }

        /// <summary>
        /// Validates the hardware identifier.
        /// </summary>
        /// <param name="drawer">The drawer.</param>
        /// <param name="compartment">The compartment.</param>
        private void ValidateHardwareId(byte drawer, byte? compartment = default)
        {
            // The id is a byte, so only 0 fails this check.
            if (drawer <= 0)
                throw new Exception($"Lista2023: Invalid drawer id - '{drawer}'");

            // This is a lifted comparison: a null compartment gives false and is skipped.
            // ValidateHardwareId(5) passes this step, while ValidateHardwareId(5, 0) throws.
            if (compartment <= 0)
                throw new Exception($"Lista2023: Invalid compartment id - '{compartment}'");

            if (FingDrawer(drawer) == null)
                throw new Exception($"Lista2023: Drawer '{drawer}' not found (drawers count = {_drawers.Count()})");
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <returns>Library version</returns>
        public string GetVersion()
        {
            LECLibraryFacade.LECVersion v = new LECLibraryFacade.LECVersion();
            // The library fills the struct through the ref argument.
            LECLibraryFacade.LECGetLibraryVersion(ref v);
            return $"{v.major}.{v.minor}.{v.patch}";
        }

        /// <summary>
        /// Registers the callbacks.
        /// </summary>
        private void RegisterCallbacks()
        {
            // Callbacks are registered on the handle carrying the current key.
            _cabinetHandler.cabinetKey = _cabinetKey;

            _basicEventCallback =
                (handle, context, code) =>
                {
                    try
                    {
                        // Blocks new commands (up to their 5-second wait) while this event is
                        // handled.
                        _eventWait.Reset();

                        LogInfo($"Basic event: {code} id={handle.lecIdentifier}");

                        // Only drawer open and close codes change the cache; other codes are just
                        // logged.
                        switch (code)
                        {
                            case LECLibraryFacade.LECEventCode.DrawerOpenedEvent:
                                _drawerStatuses.SetStatus(handle.lecIdentifier, true);
                                break;

                            case LECLibraryFacade.LECEventCode.DrawerClosedEvent:
                                _drawerStatuses.SetStatus(handle.lecIdentifier, false);
                                break;
                        }
                    }
                    finally
                    {
                        // Runs in finally so the wait handle is always set again, 1 s later on the
                        // thread pool, even if handling throws.
                        Task.Run(async () =>
                        {
                            await Task.Delay(1000);
                            _eventWait.Set();
                        });
                    }
                };

            // A failed registration is only logged; Connect still reports success.
            var result = LECLibraryFacade.LECRegisterBasicEventCallback(ref _cabinetHandler, IntPtr.Zero, _basicEventCallback);
            if (result != 0)
            {
                LogError($"Error when registering basic event callback");
            }

            _infoEventCallback =
                (handle, context, info) =>
                {
                    LogInfo($"Info event: {info} id={handle.lecIdentifier}");

                    // The case-insensitive text match drops the cabinet and the connection flag.
                    // IsDiscovered then turns false, discovery stops, and the next command
                    // reconnects.
                    if (info.ToLower() == "cabinet disconnected")
                    {
                        _cabinet = null;
                        _isConnected = false;
                    }
                };

            result = LECLibraryFacade.LECRegisterInfoEventCallback(ref _cabinetHandler, IntPtr.Zero, _infoEventCallback);
            if (result != 0)
            {
                LogError($"Error when registering info event callback");
            }
        }

        /// <summary>
        /// Connects this instance.
        /// </summary>
        public bool Connect()
        {
            // Returns at once when already connected, so commands can call it each time cheaply.
            if (_isConnected)
            {
                return _isConnected;
            }

            var result = LECLibraryFacade.LECConnectCabinet(ref _cabinetHandler, this.IPAddress, this.PortNo);
            // A library result of 0 means connected.
            _isConnected = result == 0;
            if (!_isConnected)
            {
                LogError($"Connect {this.IPAddress}:{this.PortNo} failed with code '{result}'");
            }

            if (_isConnected)
            {
                // The key is read from the handle the library has just filled; callbacks are
                // registered again on each new connection.
                _cabinetKey = _cabinetHandler.cabinetKey;
                RegisterCallbacks();
            }

            return _isConnected;
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect()
        {
            // The connection flag is cleared even when the library reports failure, so the next
            // Connect tries a fresh connection.
            _cabinetHandler.cabinetKey = _cabinetKey;
            var result = LECLibraryFacade.LECDisconnectCabinet(ref _cabinetHandler);
            if (result != 0)
            {
                LogError($"Disconnect failed with code '{result}'");
            }

            _isConnected = false;
        }

        /// <summary>
        /// Determines whether the specified storage modules is equal.
        /// </summary>
        /// <param name="storageModules">The storage modules.</param>
        /// <returns>
        ///   <c>true</c> if the specified storage modules is equal; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEqual(StorageModuleInfo[] storageModules)
        {
            // A null or empty array counts as equal, in line with UpdateConfiguration treating it
            // as no change.
            if (storageModules?.Any() != true)
                return true;

            // For example, 3 configured drawers against 2 modules is unequal without looking at
            // ids.
            if (!_drawers.Any() || (_drawers.Count() != storageModules.Count()))
                return false;

            foreach (var item in storageModules)
            {
                // Throws on an id that is not a valid byte, just as UpdateConfiguration does.
                var drawerId = byte.Parse(item.Id);
                var drawer = FingDrawer(drawerId);

                // Only id, control flag and compartment count are compared; Height and LED fields
                // are ignored.
                if (drawer == null || drawer.IsControlled != item.IsControlled || drawer.Compartments != item.LocationsCount)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="message">The message.</param>
        internal void LogError(string message)
        {
            // The true flag marks the message as an error for the sink.
            _logMessage?.Invoke(message, true);
        }

        /// <summary>
        /// Logs the information.
        /// </summary>
        /// <param name="message">The message.</param>
        internal void LogInfo(string message)
        {
            // The false flag marks an informational message.
            _logMessage?.Invoke(message, false);
        }
    }
}
