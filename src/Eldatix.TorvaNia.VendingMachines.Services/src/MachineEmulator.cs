/*
 * Emulates vending machine hardware by firing scripted sequences of VendingMachineEvent objects to
 * an IMachineEventsHandler after timed waits, and by reporting rescan configuration files.
 * RunForOperation sends each request, by its operation type, to an Emulate method, while
 * RunForApex, SendFailureMessage and the Send...Configuration methods are called directly. Every
 * request shares two static members. _isLockRequired is set by LockLocation or Reset and read by
 * running drawer picks and unlocks, which then end with TimedOut. Through ActionTracker, a
 * HorstU24 request arriving during a running pick or unlock suppresses that action's Finish event
 * once. Wait lengths come from VendingMachinesSettings.Instance and mix blocking Thread.Sleep with
 * Task.Delay.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Eldatix.TorvaNia.VendingMachines.Services.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.VendingMachines.Services
{
    /// <summary>
    /// The class is static, so every caller in the process shares the same lock flag and action
    /// tracker. Emulations of different machines or adapters running at the same time read and
    /// change one common state.
    /// </summary>
    internal static class MachineEmulator
    {
        /// <summary>
        /// LockLocation and Reset set this flag to true. It is cleared when a pick with a non-null
        /// location list or a non-empty unlock starts, and again whenever a TimedOut event is
        /// fired. Drawer picks and unlocks read it after their waits, so raising it mid-action
        /// turns the normal Finish into TimedOut. The coil pick path does not read it.
        /// </summary>
        private static bool _isLockRequired = false;
        /// <summary>
        /// InAction is true while a drawer pick or an unlock runs. HorstU24 requests that arrive
        /// meanwhile clear AllowResponse, and the running action reads it and restores it to true
        /// at its end.
        /// </summary>
        private static EmulatorActionTracker ActionTracker = new EmulatorActionTracker();

        /// <summary>
        /// Declared async void, so the caller cannot await or observe completion and gets control
        /// back at the first await that actually yields. Branches that use Thread.Sleep, such as
        /// ShowColumn (2 s) and the first part of Unlock, block the calling thread before
        /// returning. Operation types without a case here are ignored.
        /// </summary>
        public static async void RunForOperation(OperationType operationType, VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            switch (operationType)
            {
                // These cases only raise the shared flag and fire no event. A drawer pick or
                // unlock already running on another flow sees the flag after its current wait and
                // reports TimedOut. A flag raised with nothing running is cleared when the next
                // pick or unlock starts.
                case OperationType.LockLocation:
                case OperationType.Reset:
                    _isLockRequired = true;
                    break;

                case OperationType.UnlockLocation:
                    // For HorstU24 adapters, a request arriving while a pick or unlock runs clears
                    // AllowResponse. Example: a HorstU24 PickMany is in its waits (InAction true)
                    // when this Unlock arrives, so AllowResponse becomes false. When the pick's
                    // final wait ends, it skips Finish and sets AllowResponse back to true.
                    // Whichever running action reaches its final check first consumes the
                    // suppression, and that may be this new unlock itself.
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    await EmulateUnlock(request, eventsHandler);
                    break;

                case OperationType.PickMany:
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    // Awaited inside this async void method, so the pick's delays continue after
                    // RunForOperation has already returned to its caller.
                    await EmulatePickMany(request, eventsHandler);
                    break;

                case OperationType.ShowColumn:
                    // ShowColumn counts as a HorstU24 request that can suppress a running action's
                    // Finish, even though its own emulation is synchronous and never reads
                    // ActionTracker.
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    EmulateShowColumn(request, eventsHandler);
                    break;

                // Starting to track door status is emulated the same way as a one-off
                // RetrieveDoorStatus: a single IncomingGateClosed event after 2 s, with no
                // repeated events afterwards.
                case OperationType.StartTrackDoorStatus:
                    EmulateRetrieveDoorStatus(request, eventsHandler);
                    break;

                case OperationType.CancelShowColumn:
                    EmulateCancelShowColumn(request, eventsHandler);
                    break;

                case OperationType.OpenDoors:
                    EmulateOpenDoors(request, eventsHandler);
                    break;

                case OperationType.CancelOpenDoors:
                    EmulateCancelOpenDoors(request, eventsHandler);
                    break;

                // EmulateLockMachine has an empty body, so LockMachine fires no event. Unlike
                // LockLocation, it does not touch _isLockRequired.
                case OperationType.LockMachine:
                    EmulateLockMachine(request, eventsHandler);
                    break;

                case OperationType.RetrieveDoorStatus:
                    EmulateRetrieveDoorStatus(request, eventsHandler);
                    break;

                // Only logged, because the StartTrackDoorStatus emulation starts nothing that
                // would need stopping.
                case OperationType.StopTrackDoorStatus:
                    VendingMachinesEventSource.Log.Info($"Emulating CancelTrackDoorStatus for machine {request.AdapterType}");
                    break;

                case OperationType.PositionLightsOn:
                    // The suppression happens before the context cast below, so it takes effect
                    // even if that cast throws.
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }

                    // MessageContext must be an int[] or null; any other type makes this cast
                    // throw InvalidCastException.
                    var ledsToHighlight = (int[])request.MessageContext;
                    // The sort is used only for the log line. For example, {7, 2, 5} is logged as
                    // "2, 5, 7". No lights event is sent to the handler.
                    ledsToHighlight = ledsToHighlight == null ? null : ledsToHighlight.OrderBy(x => x).ToArray();

                    // A null array logs an empty list instead of passing null to string.Join.
                    VendingMachinesEventSource.Log.Info($"Emulating PositionLightOn for machine {request.AdapterType} - positions: {string.Join(", ", ledsToHighlight ?? new int[0])}");
                    break;

                case OperationType.ActionRequired:
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    // MessageContext is logged through its ToString, and nothing is sent to the
                    // handler.
                    VendingMachinesEventSource.Log.Info($"Emulating ActionRequired for machine {request.AdapterType}, message={request.MessageContext}");
                    break;

                case OperationType.ActionDone:
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    VendingMachinesEventSource.Log.Info($"Emulating ActionDone for machine {request.AdapterType}");
                    break;

                case OperationType.Finish:
                    if (IsKardex(request.AdapterType) && ActionTracker.InAction)
                    {
                        ActionTracker.AllowResponse = false;
                    }
                    VendingMachinesEventSource.Log.Info($"Emulating Finish for machine {request.AdapterType}");
                    // For Hanel and DaesangHanelLift this produces the two gate events. For every
                    // other adapter EmulateFinishAsync returns at once, and the log line above is
                    // the only effect.
                    await EmulateFinishAsync(request, eventsHandler);
                    break;
            }
        }

        /// <summary>
        /// A non-blank RescanConfigurationFile setting wins; otherwise the default file name is
        /// used. SendConfiguration then resolves a relative name against the executing assembly's
        /// folder.
        /// </summary>
        public static void SendLantarioASKFamilyConfiguration(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            var fileName = string.IsNullOrWhiteSpace(VendingMachinesSettings.Instance.RescanConfigurationFile) ? "test-ssbox.csv" : VendingMachinesSettings.Instance.RescanConfigurationFile;
            SendConfiguration(request, fileName, eventsHandler);
        }

        /// <summary>
        /// Uses the same selection as SendLantarioASKFamilyConfiguration, but with a JSON default
        /// name. One non-blank RescanConfigurationFile value overrides the defaults of both
        /// methods.
        /// </summary>
        public static void SendLista2023Configuration(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            var fileName = string.IsNullOrWhiteSpace(VendingMachinesSettings.Instance.RescanConfigurationFile) ? "test-configuration.json" : VendingMachinesSettings.Instance.RescanConfigurationFile;
            SendConfiguration(request, fileName, eventsHandler);
        }

        /// <summary>
        /// Generates a fixed three-drawer layout for the requested cabinet, writes it as JSON to a
        /// new temporary file and reports that file as the rescan result.
        /// </summary>
        public static void SendAhnoConfiguration(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // The name carries the box number and a local time stamp down to hundredths of a
            // second. For example, box 4 gives AhnoSmartLock_4_<stamp>.json in the temp folder.
            // The path is rooted, so SendConfiguration uses it unchanged.
            var fileName = Path.Combine(Path.GetTempPath(), $"AhnoSmartLock_{request.BoxNumber}_{DateTime.Now:yyMMddHHmmssff}.json");
            
            // Two calls for the same box within one hundredth of a second produce the same name,
            // so the older file is removed before writing.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // Builds three drawers at positions 1 to 3 with 3, 4 and 2 latches, all with
            // request.BoxNumber as CabinetId, and wraps them in DrawerInfoResult before
            // serializing.
            var ahnoConfigInfo = JsonConvert.SerializeObject(new DrawerInfoResult<List<AhnoDrawerInfo>>(
                new List<AhnoDrawerInfo>
                {
                    new AhnoDrawerInfo
                    {
                        CabinetId = request.BoxNumber,
                        Position = 1,
                        Latches = new List<byte>{1,2,3}  
                    },
                    new AhnoDrawerInfo
                    {
                        CabinetId = request.BoxNumber,
                        Position = 2,
                        Latches = new List<byte>{1,2,3,4}  
                    },
                    new AhnoDrawerInfo
                    {
                        CabinetId = request.BoxNumber,
                        Position = 3,
                        Latches = new List<byte>{1,2}  
                    },
                }
            ));
            // The file is written before SendConfiguration runs so that its File.Exists check
            // finds it.
            File.WriteAllText(fileName, ahnoConfigInfo);

            SendConfiguration(request, fileName, eventsHandler);
        }

        /// <summary>
        /// Fires RescanFinished with the resolved file path as Location. If the file is missing, it
        /// logs a failure and returns without firing any event.
        /// </summary>
        private static void SendConfiguration(VendingMachineRequest request, string fileName, IMachineEventsHandler eventsHandler)
        {
            // None of the three callers in this class passes a blank name. A blank name is only
            // logged, and execution continues to the path checks below.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                VendingMachinesEventSource.Log.Failure("Missing " + fileName + " setting");
            }

            // Relative names are placed in the folder of the executing assembly, so test-ssbox.csv
            // becomes that folder joined with test-ssbox.csv. Rooted paths, such as the Ahno temp
            // file, stay as they are.
            fileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);

            if (!File.Exists(fileName))
            {
                VendingMachinesEventSource.Log.Failure($"Cannot find file '{fileName}'");
                return;
            }

            // request.DeviceInfo must not be null here. A null StorageDeviceId falls back to
            // Stock.StorageDevice1, the value the door and column emulations always send.
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.RescanFinished,
                Location = fileName,
                StorageDeviceId = request.DeviceInfo.StorageDeviceId ?? "Stock.StorageDevice1"
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.RescanFinished} fired");
        }

        /// <summary>
        /// Decides which requests can suppress a running action's Finish. Together with IsHanelLift
        /// and IsGalrito, it also decides which adapters get UnlockByLocation before a drawer
        /// opens.
        /// </summary>
        private static bool IsKardex(AdapterType adapterType) => adapterType == AdapterType.HorstU24 || adapterType == AdapterType.HorstU24_V3;

        private static bool IsGalrito(AdapterType adapterType) => adapterType == AdapterType.Galrito;
        
        private static bool IsHanelLift(AdapterType adapterType) => adapterType == AdapterType.DaesangHanelLift;

        /// <summary>
        /// Emulates processing of API request.
        /// </summary>
        /// <remarks>
        /// API logic is simple: after we receive PickRequest from client, we just write PickedEvent message in queue.
        /// After sometime we write FinishEvent message. These are only emulation messages.
        /// </remarks>
        public static void RunForApex(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // Other operation types are ignored. The sequence blocks the calling thread for 6 s: 2
            // s before PickedByLocation and 4 s before Finish. Only the first pick location is
            // reported, and First() throws if PickLocations is empty.
            if (request.OperationType == OperationType.PickMany)
            {
                Thread.Sleep(TimeSpan.FromSeconds(2));
                // LocationCode is a fixed literal, not a value taken from the request.
                eventsHandler.OnEventOccured(new VendingMachineEvent
                                             {
                                                 AdapterType = request.AdapterType,
                                                 EventType = EventType.PickedByLocation,
                                                 Location = request.PickLocations.First().Location,
                                                 PickedItemId = request.PickLocations.First().ItemId,
                                                 HardwareAddress = request.PickLocations.First().HardwareAddress,
                                                 LocationId = request.PickLocations.First().LocationId,
                                                 LocationRule = request.PickLocations.First().LocationRule,
                                                 LocationCode = "12345678"
                                             });
                VendingMachinesEventSource.Log.Info($"event {EventType.PickedByLocation} fired (location={request.PickLocations.First().Location}, hw={request.PickLocations.First().HardwareAddress})");

                Thread.Sleep(TimeSpan.FromSeconds(4));
                // Unlike PickedByLocation, this Finish event carries the request's Claims.
                eventsHandler.OnEventOccured(new VendingMachineEvent
                                             {
                                                 AdapterType = request.AdapterType,
                                                 EventType = EventType.Finish,
                                                 Location = request.PickLocations.First().Location,
                                                 PickedItemId = request.PickLocations.First().ItemId,
                                                 HardwareAddress = request.PickLocations.First().HardwareAddress,
                                                 LocationId = request.PickLocations.First().LocationId,
                                                 LocationRule = request.PickLocations.First().LocationRule,
                                                 Claims = request.Claims
                                             });
                VendingMachinesEventSource.Log.Info($"event {EventType.Finish} fired (location={request.PickLocations.First().Location}, hw={request.PickLocations.First().HardwareAddress})");
            }
        }

        /// <summary>
        /// Fires one Failure event whose EventContext is the JSON of the token and the optional
        /// data. RequestOperationType is always LockMachine and HardwareAddress is a fixed literal,
        /// whatever operation the request carried. request.DeviceInfo must not be null.
        /// </summary>
        public static void SendFailureMessage(string messageToken, VendingMachineRequest request, IMachineEventsHandler eventsHandler, Dictionary<string, string> data = null)
        {
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                EventType = EventType.Failure,
                DeviceId = request.DeviceInfo.DeviceId,
                CustomerId = request.DeviceInfo.CustomerId,
                StorageDeviceId = request.DeviceInfo.StorageDeviceId,
                AdapterType = request.AdapterType,
                HardwareAddress = "111",
                Location = null,                
                RequestOperationType = OperationType.LockMachine,
                ComPortNumber = request.ComPortNumber,
                Claims = request.Claims,
                EventContext = JsonConvert.SerializeObject(new FailureMessageContext { Token = messageToken, Data = data }),
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.Failure} fired");
        }

        private static void EmulateLockMachine(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // structure of machine emulator does not allow event emulation from this point
        }

        /// <summary>
        /// Only Hanel and DaesangHanelLift produce events: BothGatesClosed at once, then
        /// OperationFinished after EmulatorWaitFinishTimeout milliseconds. DeviceInfo may be null
        /// here, unlike in most other emulations.
        /// </summary>
        private static async Task EmulateFinishAsync(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            if (request.AdapterType != AdapterType.Hanel && !IsHanelLift(request.AdapterType))
            {
                return;
            }

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                StorageDeviceId = request.DeviceInfo?.StorageDeviceId,
                EventType = EventType.BothGatesClosed
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.BothGatesClosed} fired");

            // With a timeout above zero, this is the first yielding await of the Finish branch, so
            // the caller of RunForOperation already has control back during the wait.
            await Task
                .Delay(
                    TimeSpan.FromMilliseconds(
                        VendingMachinesSettings.Instance.EmulatorWaitFinishTimeout));

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                StorageDeviceId = request.DeviceInfo?.StorageDeviceId,
                EventType = EventType.OperationFinished
            });

            VendingMachinesEventSource.Log.Info($"event {EventType.OperationFinished} fired");
        }

        /// <summary>
        /// Blocks the calling thread for 2 s, then fires ShowAllReached with a fixed storage device
        /// id and the request's TransactionId. request.DeviceInfo must not be null.
        /// </summary>
        private static void EmulateShowColumn(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.ShowAllReached,
                StorageDeviceId = "Stock.StorageDevice1",
                TransactionId = request.DeviceInfo.TransactionId.ToString(),
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.ShowAllReached} fired");
        }

        private static void EmulateCancelShowColumn(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // Minimal delay to ensure UI updates between Show All and Cancel
            Thread.Sleep(TimeSpan.FromSeconds(1));

            // Cancelling a column ends with the same AllDrawersClosed event as cancelling open
            // doors.
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.AllDrawersClosed,
                StorageDeviceId = "Stock.StorageDevice1",
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.AllDrawersClosed} fired");
        }

        /// <summary>
        /// Blocks for 2 s, then reports the incoming gate as opened. This method fires no closing
        /// event afterwards.
        /// </summary>
        private static void EmulateOpenDoors(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.IncomingGateOpened,
                StorageDeviceId = "Stock.StorageDevice1",
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.IncomingGateOpened} fired");
        }

        private static void EmulateCancelOpenDoors(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // Minimal delay to ensure UI can process intermediate state
            Thread.Sleep(TimeSpan.FromSeconds(1));

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.AllDrawersClosed,
                StorageDeviceId = "Stock.StorageDevice1",
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.AllDrawersClosed} fired");
        }

        /// <summary>
        /// Used for both RetrieveDoorStatus and StartTrackDoorStatus. After a blocking 2 s wait,
        /// the reported status is always IncomingGateClosed.
        /// </summary>
        private static void EmulateRetrieveDoorStatus(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            Thread.Sleep(TimeSpan.FromSeconds(2));

            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.IncomingGateClosed,
                StorageDeviceId = "Stock.StorageDevice1",
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.IncomingGateClosed} fired");
        }

        private static void EmulateCancelPickMany(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
        }

        /// <summary>
        /// A null location list logs a failure and returns without touching the lock flag. An empty
        /// but non-null list also logs the failure, yet continues. Example: with an empty list the
        /// drawer path fires nothing. The coil path still fires ShowItemsLocksFinished,
        /// DispenseFinished and DoorClosed, with a null EventContext.
        /// </summary>
        private static async Task EmulatePickMany(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            if (request.PickLocations == null || request.PickLocations.Count() == 0)
            {
                VendingMachinesEventSource.Log.Failure("PickMany: Pick locations list is empty.");
                if (request.PickLocations == null)
                {
                    return;
                }
            }

            // Clears a lock requested before this pick began, so only a LockLocation or Reset
            // arriving during the pick can turn it into TimedOut.
            _isLockRequired = false;

            // Coil machines dispense every listed location in turn. Every other device type goes
            // through the drawer path, which opens one location.
            if (request.DeviceType == DeviceType.Coil)
            {
                await EmulatePickManyForCoil(request, eventsHandler);
            }
            else
            {
                await EmulatePickManyForDrawer(request, eventsHandler);
            }
        }

        private static async Task EmulatePickManyForDrawer(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            // Marks the action as running, so HorstU24 requests from now on clear AllowResponse.
            // It is reset at the end even when no location is processed.
            ActionTracker.InAction = true;

            // This block only logs. It fires when there is more than one location, at least one is
            // not "201", and the locations span more than one hardware address. Example: locations
            // 201 and 305 on addresses A and B log the message, and the pick continues unchanged.
            if (request.PickLocations.Count() > 1)
            {
                var anyOutPort = request.PickLocations.Any(x => x.Location != "201");
                if (anyOutPort)
                {
                    var isMoreDistinctHwAddresses = request.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1;

                    if (isMoreDistinctHwAddresses)
                    {
                        VendingMachinesEventSource.Log.Info("LDC modules are allowed only when pick from more locations (" + string.Join(",", request.PickLocations.Select(x => x.Location)) + ").");
                    }
                }
            }

            // Only the first location is emulated in this call. The remaining entries still count
            // toward the choice between group and single closed timeout.
            foreach (var itemLocation in request.PickLocations.Take(1)) // process only one location at a time
            {
                VendingMachinesEventSource.Log.Info($"Emulating PickMany for drawer machine {request.AdapterType}: location {itemLocation.LocationId}:{itemLocation.Location}, {itemLocation.HardwareAddress} -> item '{itemLocation.ItemId}':'{itemLocation.ItemIdentification}' ...");

                // Open locker
                if (IsKardex(request.AdapterType) || IsHanelLift(request.AdapterType) || IsGalrito(request.AdapterType))
                {
                    // Only HorstU24, DaesangHanelLift and Galrito adapters send UnlockByLocation;
                    // the others go straight to the unlocked wait. For these adapters this delay
                    // is the first point where control returns to the caller.
                    await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(false);
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        AdapterType = request.AdapterType,
                        EventType = EventType.UnlockByLocation,
                        Location = itemLocation.Location,
                        PickedItemId = itemLocation.ItemId,
                        HardwareAddress = itemLocation.HardwareAddress,
                        LocationId = itemLocation.LocationId,
                        LocationRule = itemLocation.LocationRule,
                        Claims = request.Claims
                    });                    
                    VendingMachinesEventSource.Log.Info($"event {EventType.UnlockByLocation} fired (location={itemLocation.Location}, hw={itemLocation.HardwareAddress})");
                }

                // The unlock timeout runs as a non-blocking delay. For adapters without
                // UnlockByLocation, this is the first point where control returns to the caller.
                VendingMachinesEventSource.Log.Info($"Emulating wait for LocationUnlockedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout}ms");
                await Task.Delay(TimeSpan.FromMilliseconds(VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout)).ConfigureAwait(false);
                // A lock raised during the unlock wait skips both LocationOpened and
                // LocationClosed. A lock raised later still lets them fire and is caught by the
                // check after the final wait.
                if (!_isLockRequired)
                {
                    // Light on locker
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        AdapterType = request.AdapterType,
                        EventType = EventType.LocationOpened,
                        Location = itemLocation.Location,
                        PickedItemId = itemLocation.ItemId,
                        HardwareAddress = itemLocation.HardwareAddress,
                        LocationId = itemLocation.LocationId,
                        LocationRule = itemLocation.LocationRule,
                        Claims = request.Claims
                    });
                    VendingMachinesEventSource.Log.Info($"event {EventType.LocationOpened} fired (location={itemLocation.Location}, hw={itemLocation.HardwareAddress})");
                    VendingMachinesEventSource.Log.Info($"Emulating wait for LocationOpenedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout}ms");
                    await Task.Delay(TimeSpan.FromMilliseconds(VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout)).ConfigureAwait(false);

                    // Close locker
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        AdapterType = request.AdapterType,
                        EventType = EventType.LocationClosed,
                        Location = itemLocation.Location,
                        PickedItemId = itemLocation.ItemId,
                        HardwareAddress = itemLocation.HardwareAddress,
                        LocationId = itemLocation.LocationId,
                        LocationRule = itemLocation.LocationRule,
                        Claims = request.Claims
                    });
                    VendingMachinesEventSource.Log.Info($"event {EventType.LocationClosed} fired (location={itemLocation.Location}, hw={itemLocation.HardwareAddress})");
                }

                // simulate picked item closed, no reaction slower timeout was used
                var timeout = (request.PickLocations.Count() > 1) && !_isLockRequired ? VendingMachinesSettings.Instance.EmulatorWaitGroupLocationClosedTimeout : VendingMachinesSettings.Instance.EmulatorWaitLocationClosedTimeout;

                // The group timeout (EmulatorWaitGroupLocationClosedTimeout) is used when the
                // request lists more than one location and no lock is pending; otherwise the
                // single closed timeout applies. Example: three locations with no lock use the
                // group value, but a pending lock uses the single value even for three locations.
                // Task.Delay takes the int as milliseconds.
                VendingMachinesEventSource.Log.Info($"Emulating wait for Timeout:{timeout}ms");
                await Task.Delay(timeout).ConfigureAwait(false);

                // This check comes after the last wait, so a lock raised at any point during the
                // pick ends it with TimedOut. The flag is then cleared so it cannot also end the
                // next pick. Because only one location is processed, itemLocation and
                // FirstOrDefault refer to the same entry.
                if (_isLockRequired)
                {
                    _isLockRequired = false;
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        AdapterType = request.AdapterType,
                        EventType = EventType.TimedOut,
                        ComPortNumber = request.ComPortNumber,
                        HardwareAddress = itemLocation.HardwareAddress,
                        Location = request.PickLocations.FirstOrDefault()?.Location,
                        LocationId = request.PickLocations.FirstOrDefault()?.LocationId,
                        PickedItemId = request.PickLocations.FirstOrDefault()?.ItemId,
                        LocationRule = request.PickLocations.FirstOrDefault()?.LocationRule,
                        Claims = request.Claims
                    });
                    VendingMachinesEventSource.Log.Info($"event {EventType.TimedOut} fired (location={request.PickLocations.FirstOrDefault()?.Location}, hw={itemLocation.HardwareAddress})");
                }
                else if (ActionTracker.AllowResponse)
                {
                    // Finish is sent only if no HorstU24 request cleared AllowResponse while this
                    // pick was running.
                    eventsHandler.OnEventOccured(new VendingMachineEvent
                    {
                        AdapterType = request.AdapterType,
                        EventType = EventType.Finish,
                        Location = itemLocation.Location,
                        PickedItemId = itemLocation.ItemId,
                        HardwareAddress = itemLocation.HardwareAddress,
                        LocationId = itemLocation.LocationId,
                        LocationRule = itemLocation.LocationRule,
                        Claims = request.Claims
                    });
                    VendingMachinesEventSource.Log.Info($"event {EventType.Finish} fired (location={itemLocation.Location}, hw={itemLocation.HardwareAddress})");
                }
                else
                {
                    // Consumes exactly one suppression: the skipped Finish resets AllowResponse so
                    // the next action reports normally. The TimedOut branch above leaves
                    // AllowResponse unchanged, so a suppression pending there carries over to the
                    // next pick or unlock.
                    ActionTracker.AllowResponse = true;
                }
            }


            // Cleared whether the pick finished, timed out or processed no location.
            ActionTracker.InAction = false;
        }

        /// <summary>
        /// Fires ShowItemsLocksFinished before its first await, so that event is raised on the
        /// caller's thread before RunForOperation returns. Each location then gets
        /// ItemDispenseInProgress and ItemDispenseCompleted after their own delays, followed by
        /// DispenseFinished and DoorClosed. This path reads neither the lock flag nor
        /// ActionTracker, so LockLocation, Reset and HorstU24 suppression do not change it.
        /// </summary>
        private static async Task EmulatePickManyForCoil(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            VendingMachinesEventSource.Log.Info($"Emulating PickMany for coil machine {request.AdapterType} ...");

            // Menu locked event
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.ShowItemsLocksFinished,
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.ShowItemsLocksFinished} fired");

            var transactions = new List<OperationTransaction>();

            // Timing example: two locations with 500 ms in-progress and 1000 ms completed timeouts
            // take 3000 ms in this loop, then 3 s more before DispenseFinished.
            foreach (var itemLocation in request.PickLocations)
            {
                // Delivery started
                await Task
                    .Delay(VendingMachinesSettings.Instance.EmulatorWaitItemDispenseInProgressTimeout)
                    .ConfigureAwait(false);
                // Location is filled from LocationId here, and HardwareAddress is not sent. The
                // drawer path, by contrast, sends Location and LocationId separately.
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.ItemDispenseInProgress,
                    Location = itemLocation.LocationId,
                    PickedItemId = itemLocation.ItemId,
                    LocationRule = itemLocation.LocationRule,
                    PickedQuantity = itemLocation.Quantity,
                    RequestOperationType = OperationType.PickMany,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.ItemDispenseInProgress} fired (location={itemLocation.LocationId}, hw={itemLocation.HardwareAddress})");

                // Delivery completed
                await Task
                    .Delay(VendingMachinesSettings.Instance.EmulatorWaitItemDispenseCompletedTimeout)
                    .ConfigureAwait(false);
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.ItemDispenseCompleted,
                    Location = itemLocation.LocationId,                    
                    PickedItemId = itemLocation.ItemId,
                    LocationRule = itemLocation.LocationRule,
                    PickedQuantity = itemLocation.Quantity,
                    RequestOperationType = OperationType.PickMany,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.ItemDispenseCompleted} fired (location={itemLocation.LocationId}, hw={itemLocation.HardwareAddress})");

                // Adds one transaction per location, with CustomerId fixed at 1 and a literal Id.
                // QtyDispensed equals the requested Quantity of that location.
                transactions.Add(new OperationTransaction
                {
                    CustomerId = 1,
                    Id = "CoilEmulator",
                    StockLocationId = itemLocation.LocationId,
                    StorageDeviceId = request.DeviceInfo.StorageDeviceId,
                    QtyDispensed = itemLocation.Quantity
                });
            }

            // Dispensing finished
            await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.DispenseFinished,
                Claims = request.Claims                
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.DispenseFinished} fired");

            // Door closed / delivery timeout
            VendingMachinesEventSource.Log.Info($"Emulating wait for DispenseFinishedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitDispenseFinishedTimeout}ms");
            await Task.Delay(VendingMachinesSettings.Instance.EmulatorWaitDispenseFinishedTimeout).ConfigureAwait(false);

            // The collected transactions travel in EventContext as a JSON array. TransactionId
            // requires a non-null request.DeviceInfo.
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.DoorClosed,
                Claims = request.Claims,
                TransactionId = request.DeviceInfo.TransactionId.ToString(),
                EventContext = GetContext(transactions)
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.DoorClosed} fired");
        }

        /// <summary>
        /// Returns null for a null or empty list; otherwise it returns the JSON array of the
        /// transactions as a string typed as object. Example: two dispensed locations give a
        /// two-element array.
        /// </summary>
        static object GetContext(List<OperationTransaction> transactions) => transactions != null && transactions.Count() > 0 ? JsonConvert.SerializeObject(transactions.ToArray()) : null;

        /// <summary>
        /// Opens only the first location, and a null or empty list returns before any state
        /// changes. Unlike the drawer pick, every wait before the final one is a blocking
        /// Thread.Sleep, so the caller of RunForOperation is held until LocationClosed has fired.
        /// During that time, only a LockLocation or Reset from another thread can affect the flag
        /// checks.
        /// </summary>
        private static async Task EmulateUnlock(VendingMachineRequest request, IMachineEventsHandler eventsHandler)
        {
            if (request.PickLocations == null || !request.PickLocations.Any())
            {
                return;
            }

            // Clears a lock requested before this unlock began, as EmulatePickMany does.
            _isLockRequired = false;

            // Set only after the empty-list check, so an empty request never marks an action as
            // running.
            ActionTracker.InAction = true;

            VendingMachinesEventSource.Log.Info($"Emulating Unlock operation for {request.AdapterType}: location '{request.PickLocations.FirstOrDefault().LocationId}':'{request.PickLocations.FirstOrDefault().Location}, {request.PickLocations.FirstOrDefault().HardwareAddress} -> item '{request.PickLocations.FirstOrDefault().ItemId}':'{request.PickLocations.FirstOrDefault().ItemIdentification}' (rule {request.PickLocations.FirstOrDefault().LocationRule}) ...");

            // Open locker
            if (IsKardex(request.AdapterType) || IsHanelLift(request.AdapterType) || IsGalrito(request.AdapterType))
            {
                // Uses the same adapter set as the drawer pick for UnlockByLocation, but after a
                // blocking 1 s sleep instead of a 2 s delay.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.UnlockByLocation,
                    ComPortNumber = request.ComPortNumber,
                    HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                    Location = request.PickLocations?.FirstOrDefault()?.Location,
                    LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.UnlockByLocation} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");
            }

            VendingMachinesEventSource.Log.Info($"Emulating wait for LocationUnlockedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout}ms");
            Thread.Sleep(VendingMachinesSettings.Instance.EmulatorWaitLocationUnlockedTimeout);

            // A lock raised during the unlock wait ends the action at once with TimedOut, skipping
            // the open, the close and the final wait. The drawer pick, by contrast, still waits
            // its closed timeout before reporting. AllowResponse is left unchanged on this path.
            if (_isLockRequired)
            {
                _isLockRequired = false;
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.TimedOut,
                    ComPortNumber = request.ComPortNumber,
                    HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                    Location = request.PickLocations?.FirstOrDefault()?.Location,
                    LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                    PickedItemId = request.PickLocations?.FirstOrDefault()?.ItemId,
                    LocationRule = request.PickLocations?.FirstOrDefault()?.LocationRule,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.TimedOut} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");
                // Cleared before the early return, so later HorstU24 requests no longer suppress a
                // Finish on behalf of this action.
                ActionTracker.InAction = false;
                return;
            }

            // Light on locker
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.LocationOpened,
                ComPortNumber = request.ComPortNumber,
                HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                Location = request.PickLocations?.FirstOrDefault()?.Location,
                LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                LocationRule = request.PickLocations?.FirstOrDefault()?.LocationRule,
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.LocationOpened} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");

            VendingMachinesEventSource.Log.Info($"Emulating wait for LocationOpenedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout}ms");
            Thread.Sleep(VendingMachinesSettings.Instance.EmulatorWaitLocationOpenedTimeout);

            // Close locker
            eventsHandler.OnEventOccured(new VendingMachineEvent
            {
                AdapterType = request.AdapterType,
                EventType = EventType.LocationClosed,
                ComPortNumber = request.ComPortNumber,
                HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                Location = request.PickLocations?.FirstOrDefault()?.Location,
                LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                LocationRule = request.PickLocations?.FirstOrDefault()?.LocationRule,
                Claims = request.Claims
            });
            VendingMachinesEventSource.Log.Info($"event {EventType.LocationClosed} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");
            
            VendingMachinesEventSource.Log.Info($"Emulating wait for LocationClosedTimeout:{VendingMachinesSettings.Instance.EmulatorWaitLocationClosedTimeout}ms");
            // This is the only yielding await in the method. The lock flag is checked again
            // afterwards, so a lock raised during the opened sleep or this delay still ends the
            // unlock with TimedOut, after LocationOpened and LocationClosed have fired.
            await Task.Delay(VendingMachinesSettings.Instance.EmulatorWaitLocationClosedTimeout).ConfigureAwait(false);
            if (_isLockRequired)
            {
                _isLockRequired = false;
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.TimedOut,
                    ComPortNumber = request.ComPortNumber,
                    HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                    Location = request.PickLocations?.FirstOrDefault()?.Location,
                    LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                    PickedItemId = request.PickLocations?.FirstOrDefault()?.ItemId,
                    LocationRule = request.PickLocations?.FirstOrDefault()?.LocationRule,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.TimedOut} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");
            }
            else if (ActionTracker.AllowResponse)
            {
                // This Finish omits PickedItemId, which the TimedOut event above includes.
                eventsHandler.OnEventOccured(new VendingMachineEvent
                {
                    AdapterType = request.AdapterType,
                    EventType = EventType.Finish,
                    ComPortNumber = request.ComPortNumber,
                    HardwareAddress = request.PickLocations?.FirstOrDefault()?.HardwareAddress,
                    Location = request.PickLocations?.FirstOrDefault()?.Location,
                    LocationId = request.PickLocations?.FirstOrDefault()?.LocationId,
                    LocationRule = request.PickLocations?.FirstOrDefault()?.LocationRule,
                    Claims = request.Claims
                });
                VendingMachinesEventSource.Log.Info($"event {EventType.Finish} fired (location={request.PickLocations?.FirstOrDefault()?.Location}, hw={request.PickLocations?.FirstOrDefault()?.HardwareAddress})");
            }
            else
            {
                // Consumes the suppression set by a HorstU24 request, exactly as the drawer pick
                // does.
                ActionTracker.AllowResponse = true;
            }

            ActionTracker.InAction = false;
        }

        /// <summary>
        /// Describes each drawer entry in the generated Ahno configuration JSON;
        /// SendAhnoConfiguration is its only builder.
        /// </summary>
        private class AhnoDrawerInfo
        {
            public short CabinetId { get; set; }

            public byte Position { get; set; }

            /// <summary>
            /// Starts as an empty list, so a drawer built without latches serializes as an empty
            /// array rather than null.
            /// </summary>
            public List<byte> Latches { get; set; } = new List<byte>();
        }
    }
}
