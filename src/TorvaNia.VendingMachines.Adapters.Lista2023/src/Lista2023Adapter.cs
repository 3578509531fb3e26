/*
 * Drives a drawer-and-compartment cabinet over TCP through one Lista2023 object. OnInitialize
 * checks the address, sets host and port, loads the module configuration, resets the drawers and
 * starts a background poll. A pick unlocks the drawer, waits for it to open, unlocks the
 * compartment and queues a ListaItemLocationInfo. Every 500 ms the poll checks each queued entry,
 * locks what was opened or timed out or cancelled, and fires opened, emptied or cancelled events.
 * _sync serializes picks, locks and poll rounds over the shared queue, and _cts carries
 * cancellation for the current pick. OnInitialize must run first because it creates _lista.
 */
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

using TorvaNia.VendingMachines.Adapters.Lista2023.Models;
using Eldatix.TorvaNia.Infrastructure.Url;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    public class Lista2023Adapter : AdapterBase
    {
        /// <summary>
        /// Starts at DefaultPortNo; OnInitialize replaces it with the port from the settings
        /// address when GetPortNo returns one.
        /// </summary>
        private int TCPPortNo = DefaultPortNo;

        /// <summary>
        /// Colour passed to SetLeds when a drawer is unlocked for a pick; passing 0 turns the
        /// drawer LEDs off again.
        /// </summary>
        const Int32 _colorGreen = 0x00001100;
        
        /// <summary>
        /// Guards _locationInfoListToCheck and _checkStarted. Unlock, Lock and each poll round all
        /// hold it, so a pick and a check round never interleave.
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// Entries still waiting to be finished. Unlock adds them. Lock removes them, and so does
        /// CheckLockedState once the location is locked and closed or has timed out.
        /// </summary>
        private IList<ListaItemLocationInfo> _locationInfoListToCheck = new List<ListaItemLocationInfo>();

        /// <summary>
        /// When a parsed compartment equals this value, Lock locks the whole drawer instead of one
        /// compartment.
        /// </summary>
        private const byte LEC_ID_NONE = 0xC9;
        private const int DefaultPortNo = 11574;

        /// <summary>
        /// Created on the first OnInitialize and reused after that; it logs through
        /// LogListaMessage.
        /// </summary>
        private Lista2023 _lista;
        private string IPAddress;
        /// <summary>
        /// Replaced at the start of each Unlock and cancelled by CancelPickMany. IsCancelRequested
        /// reads it, so one cancel affects both the pick in progress and the polling of every
        /// queued entry.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Set once under _sync, so only one polling task is ever started per adapter.
        /// </summary>
        private bool _checkStarted;

        /// <summary>
        /// Returns false, with ErrorDescription set and logged, when the address is blank or
        /// invalid. Otherwise it sets the endpoint, pushes the configuration, blocks until the
        /// drawer reset ends, then starts polling.
        /// </summary>
        protected override bool OnInitialize(Eldatix.TorvaNia.VendingMachines.InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !Eldatix.TorvaNia.Infrastructure.Url.NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = $"IP address '{settings.IPAddress}' is invalid.";
                LogListaMessage(ErrorDescription, true);
                return false;
            }

            IPAddress = Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetIPAddress(settings.IPAddress);
            // A null port from GetPortNo falls back to DefaultPortNo, which IsInitialized then
            // includes in its "host:port" comparison.
            TCPPortNo = Eldatix.TorvaNia.Infrastructure.Url.NetHelper.GetPortNo(settings.IPAddress) ?? DefaultPortNo;

            // A repeat initialization keeps the existing device object and only updates its
            // endpoint and configuration.
            if (this._lista == null)
            {
                this._lista = new Lista2023(this.LogListaMessage);
            }
            this._lista.IPAddress = this.IPAddress;
            this._lista.PortNo = this.TCPPortNo;

            this.UpdateConfiguration(settings.StorageModules);
            // Wait blocks the caller until the reset ends; a failure surfaces here as an
            // AggregateException.
            this.ResetDrawers().Wait();
            this.CheckMachineState();

            LogListaMessage($"Initialized (version {this._lista.GetVersion()})", false);
            return true;
        }

        /// <summary>
        /// Returns false when the adapter was never initialized, when the request gives an address
        /// that differs from the stored "host:port" text, or when its storage modules differ. A
        /// blank request address skips the address check. For example, a request with only a host
        /// fails against "host:11574".
        /// </summary>
        public override bool IsInitialized(Eldatix.TorvaNia.VendingMachines.InitializeSettings request)
        {
            if (string.IsNullOrWhiteSpace(IPAddress) ||
                !string.IsNullOrWhiteSpace(request.IPAddress) && $"{IPAddress}:{TCPPortNo}" != request.IPAddress ||
                !_lista.IsEqual(request.StorageModules))
            {
                return false;
            }
            return base.IsInitialized(request);
        }

        private void ValidatePickLocations(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings, true, false, GetName());
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            // Only Lock, Pick and Cancel build @params, each from the first pick location; the
            // other operations leave it null and do not read it.
            EventParams @params = null;
            if (operationType == OperationType.Lock || operationType == OperationType.Pick || operationType == OperationType.Cancel)
            {
                var logitem = operationSettings.PickLocations.First();

                @params = new EventParams
                {
                    Location = logitem.Location,
                    LocationId = logitem.LocationId,
                    HardwareAddress = logitem.HardwareAddress,
                    Quantity = logitem.Quantity,
                    ItemId = logitem.ItemId,
                    LocationRule = logitem.LocationRule,
                    TransactionId = operationSettings.TransactionId,
                };
            }

            switch (operationType)
            {
                case OperationType.Pick:
                    // A Reason of "show" in any letter case marks a show-only unlock, which fires
                    // no Unlocked, Opened or Emptied events. The location count sets the timeout.
                    return Unlock(@params, operationSettings.Reason?.ToLower() == "show", operationSettings.GetLocationsCount());

                case OperationType.Lock:
                    {
                        // A successful lock is reported as CancelledEvent, carrying the location
                        // fields but not Quantity.
                        bool result = Lock(@params);
                        if (result)
                        {
                            FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.CancelledEvent, new EventParams
                            {
                                Location = @params.Location,
                                LocationId = @params.LocationId,
                                ItemId = @params.ItemId,
                                LocationRule = @params.LocationRule,
                                HardwareAddress = @params.HardwareAddress,
                                TransactionId = @params.TransactionId,
                            });
                        }
                        return result;
                    }
                case OperationType.Cancel:
                    return ProcessCancelOperation(@params);

                // OpenDoors and OpenRolo are not supported by this cabinet and throw.
                case OperationType.OpenDoors:
                    throw new Exception($"{GetName()}: Invalid operation - OpenDoors");

                case OperationType.OpenRolo:
                    throw new Exception($"{GetName()}: Invalid operation - OpenRolo");

                case OperationType.HealthCheck:
                    // HealthCheck goes straight to OnFinish without talking to the hardware.
                    return OnFinish(null, true);

                case OperationType.Rescan:
                    return RescanConfiguration();
                default:
                    throw new ArgumentNullException($"{GetName()}: Ivalid argument operationType");
            }
        }

        /// <summary>
        /// Same unlock path as Pick for the first location, never as a show-only unlock.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            ValidatePickLocations(operationSettings);

            var location = operationSettings.PickLocations.First();

            var @params = new EventParams
            {
                Location = location.Location,
                LocationId = location.LocationId,
                HardwareAddress = location.HardwareAddress,
                Quantity = location.Quantity,
                ItemId = location.ItemId,
                LocationRule = location.LocationRule,
                TransactionId = operationSettings.TransactionId,
            };

            return Unlock(@params, false, operationSettings.GetLocationsCount());
        }

        /// <summary>
        /// Returns true on success, on a cancel, and when the drawer is not opened within 60 s
        /// (after firing CancelledEvent). It returns false with ErrorToken set on hardware faults.
        /// Exceptions are logged and rethrown.
        /// </summary>
        private bool Unlock(EventParams @event,bool isShowLocation, int locationsCount)
        {
            if (!this._lista.IsConfigurationAvailable())
            {
                LogListaMessage("Unlock failed - no discovery result is available", true);
                FireCustomErrorEvent(@event, "OperationFailedDiscoveryInProcess");
                return false;
            }

            // Cancelling outside the lock lets an earlier pick that is stuck in
            // WaitForDrawerStatus under _sync leave its loop and release the lock. Without it,
            // this call would wait up to 60 s.
            this.CancelPickMany(@event);

            lock (this._sync)
            {
                try
                {
                    // The old source is disposed before its replacement, so IsCancelRequested
                    // reflects only this pick from here on.
                    this._cts?.Dispose();
                    this._cts = new CancellationTokenSource();
                    var listaLocation = LocationParser.ParseLocation(@event.Location);

                    bool isOpened = true;
                    uint[] openedDrwers = this._lista.OpenedDrawers();
                    // If any drawer other than the target is open, it shows a warning and waits up
                    // to 60 s for those drawers to close.
                    if (openedDrwers != null && openedDrwers.Any(x => x != listaLocation.drawer))
                    {
                        this.FireCustomEvent(@event, ResourceTokens.CloseDrawerToContinue, CustomVendingMessageSeverity.Warning);// Please close drawer before continue
                        this._lista.WaitForDrawerStatus(listaLocation.drawer, false, 60, this._cts.Token, ref isOpened);
                        if (this.IsCancelRequested)
                        {
                            this.FireNextEvent();
                            return true;
                        }

                        // Another drawer still open after the wait ends the pick with
                        // DrawerOpenedError.
                        if (isOpened)
                        {
                            LogListaMessage($"Incorrect drawer is opened (opened = {string.Join(",", openedDrwers)})", true);
                            ErrorToken = "DrawerOpenedError";
                            return false;
                        }

                        this.FireCustomEvent(@event, null);
                    }

                    this.SetLeds(listaLocation.drawer, _colorGreen);

                    // A null status still leads to an unlock, but the "open drawer" prompt is
                    // shown only when the status is known and closed.
                    var drawerStatus = this._lista.GetDrawerStatusAsync(listaLocation.drawer).Result;
                    if (drawerStatus == null || !drawerStatus.IsOpen)
                    {
                        this._lista.UnlockDrawerAsync(listaLocation.drawer).Wait();
                    }

                    if (drawerStatus != null && !drawerStatus.IsOpen) // If was opened no need to send "open" message
                        this.FireCustomEvent(@event, ResourceTokens.OpenDrawerWithNumber,
                            CustomVendingMessageSeverity.None,
                            new[] { new Tuple<string, string>("NUMBER", listaLocation.drawer.ToString()) });

                    // Waits up to 60 s for the target drawer to open. On cancel it locks the
                    // drawer and turns its LEDs off.
                    this._lista.WaitForDrawerStatus(listaLocation.drawer, true, 60, this._cts.Token, ref isOpened);
                    if (this.IsCancelRequested)
                    {
                        this._lista.LockDrawerAsync(listaLocation.drawer).Wait();
                        this.SetLeds(listaLocation.drawer, 0x00000000);
                        this.FireNextEvent();
                        return true;
                    }
                    // LockDrawerAsync is sent as soon as the drawer is seen open; the compartment
                    // is handled separately below.
                    if (isOpened)
                    {
                        this.FireCustomEvent(@event, null);
                        this._lista.LockDrawerAsync(listaLocation.drawer).Wait();
                    }
                    else
                    {
                        this._lista.LockDrawerAsync(listaLocation.drawer).Wait();
                        this.SetLeds(listaLocation.drawer, 0x00000000);

                        // A cancel that arrives after the check above returns false without firing
                        // CancelledEvent.
                        if (!this.IsCancelRequested)
                        {
                            LogListaMessage($"Drawer '{listaLocation.drawer}' was not opened within timeout", true);
                            this.FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.CancelledEvent, @event);
                            return true;
                        }
                        return false;
                    }
                    if (this.IsCancelRequested)
                    {
                        this.FireNextEvent();
                        return true;
                    }
                    bool result = true;
                    CompartmentStatus compartmentStatus = null;
                    // LDC drawers skip compartment handling, so compartmentStatus stays null and
                    // the queued UsageCounter is 0.
                    if (!this._lista.IsDrawerLDC(listaLocation.drawer))
                    {
                        // A null status gets one retry after 600 ms; a second null ends the pick
                        // with GetStatusError.
                        compartmentStatus = _lista.GetCompartmentStatusAsync(listaLocation.drawer, listaLocation.compartment).Result;
                        if (compartmentStatus == null)
                        {
                            Task.Delay(TimeSpan.FromMilliseconds(600)).Wait();
                            compartmentStatus = _lista.GetCompartmentStatusAsync(listaLocation.drawer, listaLocation.compartment).Result;
                            if (compartmentStatus == null)
                            {
                                LogListaMessage($"Error getting status for compartment '{listaLocation.drawer}/{listaLocation.compartment}'", true);
                                ErrorToken = "GetStatusError";
                                return false;
                            }
                        }

                        // Only a compartment that is locked and closed is unlocked; otherwise
                        // result stays true and the pick goes on.
                        if (compartmentStatus.IsLocked && !compartmentStatus.IsOpen)
                        {
                            Task.Delay(TimeSpan.FromMilliseconds(300)).Wait();
                            if (this.IsCancelRequested)
                            {
                                this.FireNextEvent();
                                return true;
                            }
                            result = this._lista.UnlockCompartmentAsync(listaLocation.drawer, listaLocation.compartment).Result;
                        }
                    }

                    if (!result)
                    {
                        LogListaMessage($"Error when unlocking compartment '{listaLocation.drawer}/{listaLocation.compartment}'", true);
                        ErrorToken = "CompartmentUnlockError";
                        return false;
                    }

                    // The timeout is 60 per location, e.g. 3 locations give 180. The usage count
                    // read here is stored, and a later count that differs means opened.
                    _locationInfoListToCheck.Add(new ListaItemLocationInfo
                    {
                        HardwareAddress = @event.HardwareAddress,
                        Location = @event.Location,
                        LocationId = @event.LocationId,
                        ItemId = @event.ItemId,
                        LocationRule = @event.LocationRule,
                        UnlockedTime = DateTimeOffset.UtcNow,
                        IsShowLocation = isShowLocation,
                        LocationTimeout = locationsCount * 60, // 1 Minute per location
                        UsageCounter = compartmentStatus?.UsageCount ?? 0
                    });

                    // Show-only unlocks fire no events here. For LDC drawers, LocationRemovedEvent
                    // follows UnlockedEvent at once.
                    if (!isShowLocation)
                    {
                        this.FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.UnlockedEvent, @event);
                        if (this._lista.IsDrawerLDC(listaLocation.drawer))
                        {
                            // Immediate LocationRemokedEvent for LDC modules
                            this.FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.LocationRemovedEvent, @event);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogListaMessage($"Failure: {ex}", true);
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Cancels the current pick first, then under _sync locks the drawer or the compartment. It
        /// drops the first queued entry with the same hardware address and location, so the poll
        /// stops tracking it, and turns the LEDs off. Failures are logged and rethrown.
        /// </summary>
        private bool Lock(EventParams @event)
        {
            this.CancelPickMany(@event);

            lock (this._sync)
            {
                try
                {
                    var listaLocation = LocationParser.ParseLocation(@event.Location);

                    if (listaLocation.compartment == LEC_ID_NONE)
                    {
                        this._lista.LockDrawerAsync(listaLocation.drawer).Wait();
                    }
                    else
                    {
                        this._lista.LockCompartmentAsync(listaLocation.drawer, listaLocation.compartment).Wait();
                    }
                    var locationToRemove = _locationInfoListToCheck?.FirstOrDefault(l => l.HardwareAddress == @event.HardwareAddress && l.Location == @event.Location);
                    if (locationToRemove != null)
                    {
                        this._locationInfoListToCheck.Remove(locationToRemove);
                        LogListaMessage($"Location locked: {locationToRemove.HardwareAddress}, {locationToRemove.Location}", false);
                    }

                    this.SetLeds(listaLocation.drawer, 0x00000000);
                    return true;
                }
                catch (Exception ex)
                {
                    LogListaMessage($"Error when locking location: {ex}", true);
                    throw;
                }
            }
        }

        /// <summary>
        /// Records a CancelledEvent through AddEvent, then cancels the token. Queued entries see
        /// IsCancelRequested on the next poll round and are finished as cancelled.
        /// </summary>
        private bool ProcessCancelOperation(EventParams @event)
        {
            AddEvent(Eldatix.TorvaNia.VendingMachines.EventType.CancelledEvent, @event);
            return this.CancelPickMany(@event);
        }

        /// <summary>
        /// Always returns true; a null _cts is skipped.
        /// </summary>
        private bool CancelPickMany(EventParams @event)
        {
            this._cts?.Cancel();
            return true;
        }

        /// <summary>
        /// Only the first call starts the task. The loop never ends and runs one round every 500
        /// ms.
        /// </summary>
        private void CheckMachineState()
        {
            lock (_sync)
            {
                if (this._checkStarted) { return; }
                this._checkStarted = true;
            }

            Task.Run(() =>
            {
                while (true)
                {
                    lock (_sync)
                    {
                        try
                        {
                            // Iterates over a ToList snapshot because CheckLockedState removes
                            // entries from the live list during the loop.
                            foreach (var locationInfo in _locationInfoListToCheck.ToList())
                            {
                                this.CheckLockedState(locationInfo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logging the exception, rather than throwing, keeps the endless loop
                            // alive after one failed round.
                            LogListaMessage($"Check round failed: {ex}", true);
                        }
                    }
                    // The delay runs outside the lock so that Unlock and Lock can take _sync
                    // between rounds.
                    Task.Delay(TimeSpan.FromMilliseconds(500)).Wait();
                }
            });
        }

        private void CheckLockedState(ListaItemLocationInfo locationInfo)
        {
            var listaLocation = LocationParser.ParseLocation(locationInfo.Location);

            // An LDC entry finishes when its drawer leaves the opened list, on cancel, or on
            // timeout. A null opened list means only cancel or timeout can finish it.
            if (this._lista.IsDrawerLDC(listaLocation.drawer))
            {
                var openedDrawers = this._lista.OpenedDrawers();
                if (openedDrawers != null && !openedDrawers.Any(x => x == listaLocation.drawer) ||
                    this.IsCancelRequested || locationInfo.IsUnlockedTimeout(locationInfo.LocationTimeout))
                {
                    _locationInfoListToCheck.Remove(locationInfo);

                    // For LDC module LocationEmptiedEvent is send immediately after locking
                    if (!locationInfo.IsShowLocation)
                    {
                        var eventType = this.IsCancelRequested ? Eldatix.TorvaNia.VendingMachines.EventType.CancelledEvent : Eldatix.TorvaNia.VendingMachines.EventType.LocationEmptiedEvent;
                        this.FireEvent(
                            eventType,
                            new EventParams
                            {
                                Location = locationInfo.Location,
                                LocationId = locationInfo.LocationId,
                                ItemId = locationInfo.ItemId,
                                LocationRule = locationInfo.LocationRule,
                                HardwareAddress = locationInfo.HardwareAddress,
                            });
                    }

                    this.SetLeds(listaLocation.drawer, 0x00000000);
                }
                return;
            };

            // A null status leaves the entry queued, so the next round tries again.
            CompartmentStatus status = this._lista.GetCompartmentStatusAsync(listaLocation.drawer, listaLocation.compartment).Result;
            if (status == null)
            {
                // temporary issue trying again.
                return;
            }

            // If nothing was taken and the drawer is closed, it unlocks the drawer once more and
            // waits up to 60 s, holding _sync. If cancelled, isOpen stays true, so the drawer lock
            // is still sent.
            if (!status.WasOpened(locationInfo) && _lista.IsDrawerClosed(listaLocation.drawer)) //check if we can open drawer again
            {
                var isOpen = true;

                if (!this.IsCancelRequested) // try once more
                {
                    LogListaMessage($"Trying to unlock drawer '{listaLocation.drawer}' ...");

                    _lista.UnlockDrawerAsync(listaLocation.drawer).Wait();
                    this._lista.WaitForDrawerStatus(listaLocation.drawer, true, 60, this._cts.Token, ref isOpen);
                }
                if (isOpen || this.IsCancelRequested)
                {
                    this._lista.LockDrawerAsync(listaLocation.drawer).Wait();
                }

                // Resetting UnlockedTime restarts the timeout clock, so the entry is not ended by
                // a timeout right after the retry.
                locationInfo.UnlockedTime = DateTimeOffset.UtcNow; // not to break the loop, taking out money after "Presented"
            }

            // A failed lock returns early and leaves the entry for the next round. Setting
            // IsLocked locally stops the finishing block below from locking a second time.
            if (status.WasOpened(locationInfo) && !status.IsLocked)
            {
                if (!this.LockCompartment(locationInfo, listaLocation))
                {
                    return;
                }
                status.IsLocked = true;
            }

            if (!locationInfo.IsShowLocation)
            {
                if (status.IsOpen || status.WasOpened(locationInfo))
                {
                    if (!locationInfo.IsLocationOpenedSent)// LocationOpenedEvent has to be send once
                    {
                        this.FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.LocationOpenedEvent, new EventParams
                        {
                            Location = locationInfo.Location,
                            LocationId = locationInfo.LocationId,
                            ItemId = locationInfo.ItemId,
                            LocationRule = locationInfo.LocationRule,
                            HardwareAddress = locationInfo.HardwareAddress,
                        });
                        locationInfo.IsLocationOpenedSent = true;
                    }
                }
            }

            // The entry finishes once it was opened, timed out or cancelled. It is removed only
            // after the compartment reads closed; until then it stays queued.
            if (status.WasOpened(locationInfo) || locationInfo.IsUnlockedTimeout(locationInfo.LocationTimeout) || this.IsCancelRequested)
            {
                if (locationInfo.IsUnlockedTimeout(locationInfo.LocationTimeout))
                {
                    LogListaMessage("Location timeout occured", true);
                }

                if (!status.IsLocked && !this.LockCompartment(locationInfo, listaLocation))
                {
                    return;
                }

                if (!status.IsOpen)
                {
                    _locationInfoListToCheck.Remove(locationInfo);
                    if (!locationInfo.IsShowLocation)
                    {
                        // Opened and not cancelled gives LocationEmptiedEvent; every other case
                        // gives CancelledEvent.
                        var eventType = status.WasOpened(locationInfo) && !this.IsCancelRequested ? Eldatix.TorvaNia.VendingMachines.EventType.LocationEmptiedEvent : Eldatix.TorvaNia.VendingMachines.EventType.CancelledEvent;
                        this.FireEvent(
                            eventType,
                            new EventParams
                            {
                                Location = locationInfo.Location,
                                LocationId = locationInfo.LocationId,
                                ItemId = locationInfo.ItemId,
                                LocationRule = locationInfo.LocationRule,
                                HardwareAddress = locationInfo.HardwareAddress,
                            });
                    }

                    this.SetLeds(listaLocation.drawer, 0x00000000);
                }
            }
        }

        /// <summary>
        /// Logs and returns false when the device reports a failed lock; callers then return so the
        /// next round retries.
        /// </summary>
        private bool LockCompartment(ListaItemLocationInfo locationInfo, (byte drawer, byte compartment) listaLocation)
        {
            if (!this._lista.LockCompartmentAsync(listaLocation.drawer, listaLocation.compartment).Result)
            {
                LogListaMessage($"Error when lock compartment {listaLocation.drawer}/{listaLocation.compartment}", true);
                return false;
            }
            LogListaMessage($"Location locked: {locationInfo.HardwareAddress}, {locationInfo.Location}");
            return true;
        }
        
        private async Task ResetDrawers()
        {
            await this._lista.InitialDrawerResetAsync();
        }

        /// <summary>
        /// False until the first Unlock creates _cts.
        /// </summary>
        private bool IsCancelRequested => this._cts?.IsCancellationRequested ?? false;

        /// <summary>
        /// Needs _lista, which OnInitialize creates before calling this. A null or empty array is
        /// logged as "0 modules".
        /// </summary>
        public void UpdateConfiguration(Eldatix.TorvaNia.VendingMachines.StorageModuleInfo[] storageModules)
        {
            var configText = storageModules == null || !storageModules.Any() ? "0 modules" : string.Join(", ", storageModules.Select(x => x.ToString()));
            LogListaMessage($"Updating configuration ({configText})", false);
            _lista.UpdateConfiguration(storageModules);
        }

        /// <summary>
        /// On a successful discovery and save, it resets the drawers and fires
        /// PickConfigurationChangedEvent with the new configuration text in Location. Every other
        /// case sets RescanConfigutationError and returns false.
        /// </summary>
        private bool RescanConfiguration()
        {
            DiscoverModulesAsync().Wait();
            if (this._lista.IsDiscoverySuccessfull())
            {
                string newConfigData = null;
                if (this._lista.SaveConfiguration(ref newConfigData))
                {
                    this.ResetDrawers().Wait();
                    this.FireEvent(Eldatix.TorvaNia.VendingMachines.EventType.PickConfigurationChangedEvent, new EventParams { Location = newConfigData });
                    return true;
                }
            }
            ErrorToken = "RescanConfigutationError";
            return false;
        }

        /// <summary>
        /// A false Connect skips discovery. Exceptions are logged, not thrown, so
        /// RescanConfiguration then depends on IsDiscoverySuccessfull.
        /// </summary>
        private async Task DiscoverModulesAsync()
        {
            try
            {
                if (_lista.Connect())
                {
                    await this._lista.DiscoverModulesAsync();
                }
            }
            catch (Exception ex)
            {
                LogListaMessage($"Module discovery has failed: {ex}", true);
            }
            LogListaMessage($"Modules discovering in process ...", false);
        }

        private void SetLeds(byte drawer, uint color)
        {
            // Blocks until the LED command completes; only drawer and colour vary between calls.
            this._lista.SetLEDsAsync(drawer, 2, color, 1, 0, 0).Wait();
        }

        /// <summary>
        /// Prefixes each message with a UTC timestamp and the adapter name; errors go to Failure
        /// and everything else to Info.
        /// </summary>
        private void LogListaMessage(string message, bool isError = false)
        {
            string output = $"({DateTimeOffset.UtcNow:yyyy-MM-dd HH:mm:ss:ffff}) {GetName()}: {message}";

            if (isError)
            {
                VendingMachinesEventSource.Log.Failure(output);
            }
            else
            {
                VendingMachinesEventSource.Log.Info(output);
            }
        }

        /// <summary>
        /// Sends a single-token Display message, with optional name/value pairs used by the message
        /// text.
        /// </summary>
        private void FireCustomEvent(EventParams @event, string token, CustomVendingMessageSeverity severity = CustomVendingMessageSeverity.None, Tuple<string, string>[] data = null)
        {
            base.FireCustomEvent(@event, new string[] { token },
                Eldatix.TorvaNia.VendingMachines.CustomVendingMessageType.Display, severity, data);
        }

        /// <summary>
        /// Same as FireCustomEvent, but sent as an Error message with Critical severity.
        /// </summary>
        private void FireCustomErrorEvent(EventParams @event, string token)
        {
            base.FireCustomEvent(@event, new string[] { token },
                Eldatix.TorvaNia.VendingMachines.CustomVendingMessageType.Error, CustomVendingMessageSeverity.Critical);
        }

        /// <summary>
        /// Disposes only the cancellation source.
        /// </summary>
        public override void Dispose()
        {
            this._cts?.Dispose();
        }
    }
}
