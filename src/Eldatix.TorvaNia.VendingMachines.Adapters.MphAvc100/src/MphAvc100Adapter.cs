/*
 * Drives a cabinet vending device over HTTP, turning operation requests from the host framework
 * into sequences of API calls and framework events. PerformOperation decides, for each request,
 * whether to act on the running operation or to replace it. A replacement gets a new
 * VendingOperationSource, cancels the previous one and has its work queued. One background
 * consumer runs the queued work one item at a time, in order. Each operation polls the device for
 * door and location status, drives cabinet and location LEDs, and raises lock, close, finish or
 * error events as the polled states change.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100.Api;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace Eldatix.TorvaNia.VendingMachines.Adapters.MphAvc100
{
    /// <summary>
    /// Holds the base URL and API client built in OnInitialize. The operations read this client, so
    /// OnInitialize must succeed before any queued work uses it.
    /// </summary>
    public sealed class MphAvc100Adapter : AdapterBase
    {
        /// <summary>
        /// Appended only when the configured address carries no port of its own.
        /// </summary>
        private const int DefaultPort = 8000;

        /// <summary>
        /// Used as the default polling limit in WaitAsync, as the fixed wait in
        /// WaitForLocationStatusAsync's fallback, and as the per-location share of the inventory
        /// timeout.
        /// </summary>
        private static readonly TimeSpan DefaultWaitTimeout = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan CheckDelay = TimeSpan.FromMilliseconds(200);

        private static readonly Color LocationLightOnColor = Color.Lime;
        private static readonly Color LocationLightOnBlinkColor = Color.White;

        private string _baseUrl;
        private MphAvc100ApiClient _apiClient;

        /// <summary>
        /// The source of the operation most recently queued by PerformOperation. It is swapped
        /// atomically there and read from other threads, so every read takes one snapshot of it.
        /// </summary>
        private volatile VendingOperationSource _lastOperationSource;

        /// <summary>
        /// Maps a request reason to the status its location should have before the user acts. A
        /// reason that matches no case, or null settings, gives null. With null,
        /// WaitForLocationStatusAsync never starts status polling and uses its fixed-wait fallback.
        /// </summary>
        private static LocationStatus? GetExpectedInitialLocationStatus(PickOperationSettings settings)
        {
            switch (settings?.Reason)
            {
                case "Pick":
                case "Withdraw":
                    return LocationStatus.Occupied;

                case "Return":
                case "Assign":
                case "Restock":
                    return LocationStatus.Empty;

                default:
                    return null;
            }
        }

        #region Comsumer
        /// <summary>
        /// Unbounded FIFO of deferred operations. Adding never blocks, and only the consumer loop
        /// takes items out.
        /// </summary>
        private readonly BlockingCollection<Func<Task>> _queue = new BlockingCollection<Func<Task>>(new ConcurrentQueue<Func<Task>>());
        private readonly CancellationTokenSource _consumingCancellationTokenSource = new CancellationTokenSource();


        /// <summary>
        /// The consumer starts as soon as the adapter is constructed and is not awaited. It stops
        /// only when Dispose cancels this token source.
        /// </summary>
        public MphAvc100Adapter() => StartConsumingAsync(_consumingCancellationTokenSource.Token);

        /// <summary>
        /// The single consumer runs each queued operation to completion before taking the next, so
        /// device calls from different operations never interleave. A failing operation is logged
        /// and the loop goes on. A canceled one is skipped without a log.
        /// </summary>
        private Task StartConsumingAsync(CancellationToken cancellationToken)
        {
            return Task.Run(async() =>
            {
                try
                {
                    foreach (var operation in _queue.GetConsumingEnumerable(cancellationToken))
                    {
                        try
                        {
                            await operation().ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception e)
                        {
                            VendingMachinesEventSource.Log.Failure(e);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    VendingMachinesEventSource.Log.Info(GetName() + " operations processing cancelled.");
                }
                catch (Exception e)
                {
                    VendingMachinesEventSource.Log.Failure(e);
                }
            }, cancellationToken);
        }
        #endregion

        #region Operations Tools
        /// <summary>
        /// Event payload for one location. It copies the request's location fields and adds the
        /// transaction id, so events can be raised without holding on to the settings object.
        /// </summary>
        private sealed class ItemLocation : EventParams
        {
            public ItemLocation()
            {
            }

            public ItemLocation(PickItemLocation operationLocation, string transactionId)
            {
                this.Location = operationLocation.Location;
                this.LocationId = operationLocation.LocationId;
                this.HardwareAddress = operationLocation.HardwareAddress;
                this.Quantity = operationLocation.Quantity;
                this.ItemId = operationLocation.ItemId;
                this.ItemIdentification = operationLocation.ItemIdentification;
                this.LocationRule = operationLocation.LocationRule;
                this.TransactionId = transactionId;
            }

            /// <summary>
            /// Accepts exactly one location with a quantity of at most 1; any other input throws
            /// ArgumentException. When called inside a queued lambda, that exception surfaces in
            /// the consumer loop and is logged there rather than reaching the caller.
            /// </summary>
            public static ItemLocation FromSingleLocation(PickOperationSettings operationSettings)
            {
                if (operationSettings.PickLocations == null || operationSettings.PickLocations.Count() == 0)
                {
                    throw new ArgumentException("Operation '" + operationSettings.Reason + "' is not allowed with pick locations list empty.", nameof(operationSettings));
                }

                if (operationSettings.PickLocations.Count() > 1)
                {
                    throw new ArgumentException("Operation '" + operationSettings.Reason + "' supports only operation with one location.", nameof(operationSettings));
                }

                var operationLocation = operationSettings.PickLocations.Single();
                if (operationLocation.Quantity > 1)
                {
                    throw new ArgumentException("Operation '" + operationSettings.Reason + "' supports only operations with quantities less that 1.", nameof(operationSettings));
                }

                return new ItemLocation(operationLocation, operationSettings.TransactionId);
            }

            /// <summary>
            /// Rejects a null or empty list and accepts any quantities. The array is built eagerly,
            /// so Count and First in InventoryAsync work on a fixed snapshot.
            /// </summary>
            public static IReadOnlyCollection<ItemLocation> FromManyLocations(PickOperationSettings operationSettings)
            {
                if (operationSettings.PickLocations == null || operationSettings.PickLocations.Count() == 0)
                {
                    throw new ArgumentException("Operation '" + operationSettings.Reason + "' is not allowed with pick locations list empty.", nameof(operationSettings));
                }

                return operationSettings.PickLocations.Select(x => new ItemLocation(x, operationSettings.TransactionId)).ToArray();
            }

            /// <summary>
            /// Returns a copy with the same location data and an EventContext holding the token
            /// serialized as JSON. The original instance is left unchanged.
            /// </summary>
            public ItemLocation With(string messageToken)
            {
                return new ItemLocation
                {
                    Location = Location,
                    LocationId = LocationId,
                    HardwareAddress = HardwareAddress,
                    Quantity = Quantity,
                    ItemId = ItemId,
                    ItemIdentification = ItemIdentification,
                    LocationRule = LocationRule,
                    TransactionId = TransactionId,
                    EventContext = JsonConvert.SerializeObject(new FailureMessageContext { Token = messageToken }),
                };
            }
        }

        /// <summary>
        /// A cancellation source that also records what it was created for. PerformOperation uses
        /// OperationType and Reason to route Light and Finish requests. IsActionRequested is
        /// toggled by Mixed and Close requests while the operation runs.
        /// </summary>
        private sealed class VendingOperationSource : CancellationTokenSource
        {
            public OperationType OperationType { get; }
            public string Reason { get; }
            public bool IsActionRequested { get; set; }

            public VendingOperationSource(OperationType operationType, string reason)
            {
                OperationType = operationType;

                Reason = reason;
            }
        }
        #endregion

        #region Vending Notifications
        private void NotifyShowInformationDialog(ItemLocation itemLocation, string messageToken)
        {
            FireCustomEvent(itemLocation, new[] { messageToken });
        }

        private void NotifyHideInformationDialog(ItemLocation itemLocation)
        {
            // Fires the same custom event as NotifyShowInformationDialog, with a single null token
            // in place of a message token.
            FireCustomEvent(itemLocation, new string[] { null });
        }


        private void NotifyLocationUnlocked(ItemLocation itemLocation) => FireEvent(EventType.LOCKUNLOCKED, itemLocation);

        private void NotifyLocationOpened(ItemLocation itemLocation) => FireEvent(EventType.LOCKOPENED, itemLocation);

        private void NotifyLocationLocked(ItemLocation itemLocation) => FireEvent(EventType.LOCKLOCKED, itemLocation);

        private void NotifyLocationClosed(ItemLocation itemLocation) => FireEvent(EventType.LOCKCLOSED, itemLocation);


        private void NotifyFinishStarted() => FireEvent(EventType.FINISHSTARTED, new EventParams());

        private void NotifyFinishCompleted() => FireEvent(EventType.FINISHCOMPLETED, new EventParams());


        /// <summary>
        /// Reported as a device error whose context carries the ITEMERROR token.
        /// </summary>
        private void NotifyError(ItemLocation itemLocation) => FireEvent(EventType.DEVICEERROR, itemLocation.With(EventType.ITEMERROR.ToString()));

        private void NotifyErrorToaster(ItemLocation itemLocation, string messageToken)
        {
            FireCustomEvent(itemLocation, new[] { messageToken }, CustomVendingMessageType.Failure, CustomVendingMessageSeverity.Error);
        }
        #endregion

        #region Internal Tools
        /// <summary>
        /// Polls resultProvider until exitCondition holds, pausing CheckDelay between calls. Both
        /// the provider and the pause use a token linked to the caller's token and to a timeout, 60
        /// seconds by default. With the default, at most about 300 pauses of 200 ms fit before the
        /// timeout. On timeout the pending call or Task.Delay throws OperationCanceledException,
        /// which callers handle like any other cancellation.
        /// </summary>
        private static async Task<TResult> WaitAsync<TResult>(Func<CancellationToken, Task<TResult>> resultProvider, Predicate<TResult> exitCondition, CancellationToken cancellationToken, TimeSpan? waitTimeOut = null)
        {
            CancellationTokenSource linkedTokenSource = null;
            try
            {
                using (var timeoutCancellationTokenSource = new CancellationTokenSource(waitTimeOut ?? DefaultWaitTimeout))
                {
                    linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellationTokenSource.Token, cancellationToken);

                    var result = await resultProvider(linkedTokenSource.Token).ConfigureAwait(false);
                    while (!exitCondition(result))
                    {
                        await Task.Delay(CheckDelay, linkedTokenSource.Token).ConfigureAwait(false);
                        result = await resultProvider(linkedTokenSource.Token).ConfigureAwait(false);
                    }

                    return result;
                }
            }
            finally
            {
                // The linked source is created inside the using block but disposed here, so it is
                // released even if creating it or polling throws.
                linkedTokenSource?.Dispose();
            }
        }

        /// <summary>
        /// Best-effort call: any failure other than cancellation is swallowed. Cancellation still
        /// propagates, so a replaced operation stops.
        /// </summary>
        private static async Task TryAsync(Func<CancellationToken, Task> func, CancellationToken cancellationToken)
        {
            try
            {
                await func(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
            }
        }

        /// <summary>
        /// Swallowed failures give default(TResult). For LocationStatus? that is null, which
        /// callers read as an unknown status.
        /// </summary>
        private static async Task<TResult> TryAsync<TResult>(Func<CancellationToken, Task<TResult>> resultProvider, CancellationToken cancellationToken)
        {
            try
            {
               return await resultProvider(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                return default(TResult);
            }
        }

        /// <summary>
        /// Returns true only so that a plain delay fits the result-provider shape that WaitAsync
        /// expects.
        /// </summary>
        private static async Task<bool> DelayAsync(TimeSpan delay, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// An exception from the action is thrown by this call itself, not stored in the returned
        /// task.
        /// </summary>
        private static Task PerformSync(Action action)
        {
            action();
            return Task.CompletedTask;
        }
        #endregion

        #region Vending Operations
        /// <summary>
        /// Does nothing when the door is already open or in any state other than Closed. Otherwise
        /// it unlocks the door, lights the cabinet green, asks the user to open the door and waits
        /// until the door reports Opened.
        /// </summary>
        private async Task WaitForDoorOpenedAsync(ItemLocation itemLocation, MphAvc100ApiClient apiClient, CancellationToken cancellationToken)
        {
            int.Parse(itemLocation.Location);

            var doorStatus = await apiClient.GetDoorStatusAsync(cancellationToken).ConfigureAwait(false);
            if (doorStatus == DoorStatus.Closed)
            {
                await apiClient.UnlockDoorAsync(cancellationToken).ConfigureAwait(false);

                await apiClient.SetCabinetLEDAsync(CabinetLED.Green, cancellationToken).ConfigureAwait(false);
                NotifyShowInformationDialog(itemLocation, ResourceTokens.OpenDoorToContinue);

                await WaitAsync(
                    apiClient.GetDoorStatusAsync,
                    status => status == DoorStatus.Opened,
                    cancellationToken,
                    waitTimeOut: null)
                .Finally(
                    async doorStatusTask =>
                    {
                        // If the wait was canceled, the caller's token is already canceled too, so
                        // the cleanup calls use CancellationToken.None. This way the door still
                        // gets locked and the LED turned off.
                        var finallyToken = doorStatusTask.IsCanceled ? CancellationToken.None : cancellationToken;
                        await apiClient.LockDoorAsync(finallyToken).ConfigureAwait(false);

                        await apiClient.SetCabinetLEDAsync(CabinetLED.Off, finallyToken).ConfigureAwait(false);
                        NotifyHideInformationDialog(itemLocation);

                        // Awaiting the finished wait task again rethrows its cancellation or
                        // failure to the caller once cleanup is done.
                        return await doorStatusTask.ConfigureAwait(false);
                    })
                .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the location status once, with any failure giving null. Polling starts only when
        /// that read equals the expected initial status. Polling then waits for a different
        /// non-null status while no Mixed request has set IsActionRequested. Example: a Pick
        /// expects Occupied, reads Occupied, and completes once the location reports another
        /// status.
        /// </summary>
        private async Task WaitForLocationStatusAsync(int location, LocationStatus? expectedInitialStatus, MphAvc100ApiClient apiClient, VendingOperationSource operationSource, CancellationToken cancellationToken)
        {
            var currentLocationStatus = await TryAsync(async token => { var status = await apiClient.GetLocationStatusAsync(location, token).ConfigureAwait(false); return new LocationStatus?(status); }, cancellationToken).ConfigureAwait(false);
            var confirmationTask = (currentLocationStatus.HasValue && currentLocationStatus == expectedInitialStatus)
                ? (Task)WaitAsync(token => TryAsync(async innerToken => { var status = await apiClient.GetLocationStatusAsync(location, innerToken).ConfigureAwait(false); return new LocationStatus?(status); }, token), status => status.HasValue && status != currentLocationStatus && !operationSource.IsActionRequested, cancellationToken)
                : WaitAsync(token => DelayAsync(DefaultWaitTimeout, token), _ => false, cancellationToken);

            await confirmationTask.ConfigureAwait(false);
        }

        /// <summary>
        /// Unlock sequence for one location: wait for the door, report the location unlocked and
        /// opened, light it, then wait for confirmation. Cancellation, including a timeout, is
        /// reported as locked. Any other failure is logged and reported as an error.
        /// </summary>
        private async Task UnlockAsync(ItemLocation itemLocation, LocationStatus? expectedInitialStatus, MphAvc100ApiClient apiClient, VendingOperationSource operationSource, CancellationToken cancellationToken)
        {
            try
            {
                var location = int.Parse(itemLocation.Location);

                await WaitForDoorOpenedAsync(itemLocation, apiClient, cancellationToken).ConfigureAwait(false);

                NotifyLocationUnlocked(itemLocation);
                NotifyLocationOpened(itemLocation);

                // The LED is best effort, so a failure here does not stop the unlock.
                await TryAsync(token => apiClient.SetLocationLEDAsync(location, LocationLightOnColor, false, token), cancellationToken).ConfigureAwait(false);

                await WaitForLocationStatusAsync(location, expectedInitialStatus, apiClient, operationSource, cancellationToken)
                    .Finally(
                        async confirmTask =>
                        {
                            var finallyToken = confirmTask.IsCanceled ? CancellationToken.None : cancellationToken;
                            // The location LED is turned off whether the confirmation completed,
                            // timed out or was canceled.
                            await TryAsync(token => apiClient.TurnOffLocationLEDAsync(location, token), finallyToken).ConfigureAwait(false);
                        })
                    .ConfigureAwait(false);

                // Reached only when confirmation completes normally. The fallback branch never
                // gets here, so it ends in the locked notification.
                NotifyLocationClosed(itemLocation);
            }
            catch (OperationCanceledException)
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": Operation 'UnlockAsync' cancelled.");
                NotifyLocationLocked(itemLocation);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure(e);
                NotifyError(itemLocation);
            }
        }

        /// <summary>
        /// Inventory across several locations. Events are raised for the first location only. The
        /// door-closed wait allows 60 seconds per location: three locations give 180 seconds.
        /// </summary>
        private async Task InventoryAsync(IReadOnlyCollection<ItemLocation> itemLocations, MphAvc100ApiClient apiClient, CancellationToken cancellationToken)
        {
            var firstLocation = itemLocations.First();
            try
            {
                await WaitForDoorOpenedAsync(firstLocation, apiClient, cancellationToken).ConfigureAwait(false);

                foreach (var location in itemLocations)
                {
                    // The parse runs inside TryAsync, so a non-numeric location only skips that
                    // LED; it does not fail the inventory.
                    await TryAsync(token => apiClient.SetLocationLEDAsync(int.Parse(location.Location), LocationLightOnColor, false, token), cancellationToken).ConfigureAwait(false);
                }

                NotifyLocationUnlocked(firstLocation);
                NotifyLocationOpened(firstLocation);

                await WaitAsync(apiClient.GetDoorStatusAsync, doorStatus => doorStatus == DoorStatus.Closed, cancellationToken, waitTimeOut: TimeSpan.FromSeconds(itemLocations.Count * DefaultWaitTimeout.TotalSeconds))
                    .Finally(
                        async doorStatusTask =>
                        {
                            var finallyToken = doorStatusTask.IsCanceled ? CancellationToken.None : cancellationToken;
                            await TryAsync(apiClient.TurnOffAllLocationsLEDsAsync, finallyToken).ConfigureAwait(false);
                        }).ConfigureAwait(false);

                NotifyLocationClosed(firstLocation);
            }
            catch (OperationCanceledException)
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": Operation 'InventoryAsync' cancelled.");
                NotifyLocationLocked(firstLocation);
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure(e);
                NotifyError(firstLocation);
            }
        }

        /// <summary>
        /// Sends a blinking white request followed by a steady lime request for one location. Both
        /// calls are best effort. This runs with the inventory's token, so it stops if that
        /// inventory is replaced.
        /// </summary>
        private async Task FlashLocationAsync(ItemLocation itemLocation, MphAvc100ApiClient apiClient, CancellationToken cancellationToken)
        {
            int location;
            try
            {
                location = int.Parse(itemLocation.Location);

                await TryAsync(token => apiClient.SetLocationLEDAsync(location, LocationLightOnBlinkColor, true, token), cancellationToken).ConfigureAwait(false);
                await TryAsync(token => apiClient.SetLocationLEDAsync(location, LocationLightOnColor, false, token), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": Operation 'FlashLocationAsync' cancelled.");
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Turns off all location LEDs, shows red on the cabinet and waits until the door is
        /// closed. It then turns the cabinet LED off and reports completion, also after a timeout,
        /// using an uncancellable token when the wait was canceled.
        /// </summary>
        private async Task FinishAsync(MphAvc100ApiClient apiClient, CancellationToken cancellationToken)
        {
            try
            {
                NotifyFinishStarted();

                await TryAsync(apiClient.TurnOffAllLocationsLEDsAsync, cancellationToken).ConfigureAwait(false);
                await apiClient.SetCabinetLEDAsync(CabinetLED.Red, cancellationToken).ConfigureAwait(false);

                await WaitAsync(apiClient.GetDoorStatusAsync, doorStatus => doorStatus == DoorStatus.Closed, cancellationToken)
                    .Finally(
                        async doorStatusTask =>
                        {
                            var finallyToken = doorStatusTask.IsCanceled ? CancellationToken.None : cancellationToken;
                            await apiClient.SetCabinetLEDAsync(CabinetLED.Off, finallyToken).ConfigureAwait(false);

                            NotifyFinishCompleted();
                        }).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": Operation 'FinishAsync' cancelled.");
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure(e);
            }
        }

        /// <summary>
        /// Used after an Assign operation. It only turns off location LEDs and reports the finish,
        /// with no door wait.
        /// </summary>
        private async Task FinishAssignAsync(MphAvc100ApiClient apiClient, CancellationToken cancellationToken)
        {
            try
            {
                NotifyFinishStarted();

                await TryAsync(apiClient.TurnOffAllLocationsLEDsAsync, cancellationToken)
                    .Finally(
                        task =>
                        {
                            NotifyFinishCompleted();
                            return Task.CompletedTask;
                        })
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": Operation 'FinishAssignAsync' cancelled.");
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure(e);
            }
        }
        #endregion

        #region Public Methods
        protected override bool OnInitialize(InitializeSettings settings)
        {
            base.OnInitialize(settings);

            if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
            {
                ErrorDescription = GetName() + ": IP address '" + settings.IPAddress + "' is invalid.";
                VendingMachinesEventSource.Log.Failure(ErrorDescription);
                return false;
            }

            var scheme = VendingMachinesSettings.Instance.MphAvc100?.Scheme ?? "https";
            var port = NetHelper.GetPortNo(settings.IPAddress);

            _baseUrl = port != null ? scheme + "://" + settings.IPAddress : $"{scheme}://{settings.IPAddress}:{DefaultPort}";
            _apiClient = new MphAvc100ApiClient(_baseUrl);

            VendingMachinesEventSource.Log.Info(GetName() + " initialized with base url: " + _baseUrl);

            return true;
        }

        public override bool IsInitialized(InitializeSettings request)
        {
            // The base class checks come first; the address comparison below runs only when they
            // pass.
            if (!base.IsInitialized(request))
            {
                return false;
            }

            // An empty URL or one that does not end with the requested address forces a
            // reinitialization.
            var expectedAddress = NetHelper.GetPortNo(request.IPAddress) != null ? request.IPAddress : $"{request.IPAddress}:{DefaultPort}";
            if (string.IsNullOrEmpty(_baseUrl) || !_baseUrl.EndsWith("://" + expectedAddress, StringComparison.OrdinalIgnoreCase))
            {
                VendingMachinesEventSource.Log.Info(GetName() + ": configuration changed from '" + _baseUrl + "' to '" + request.IPAddress + "', reinitializing.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true once work is queued or started. The device work itself runs later, and its
        /// errors are logged or raised as events, not returned.
        /// </summary>
        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            // While an operation exists, Light, Mixed and Close act on it instead of replacing it.
            // They run directly on the thread pool, outside the queue, so they take effect while
            // the queued operation is still waiting. When these cases set no func, for example
            // Light outside an inventory pick, the request falls through to the replacement
            // switch. There Light, Mixed and Close have no case and throw
            // InvalidOperationException.
            var lastVendingOperationSource = _lastOperationSource;
            if (lastVendingOperationSource != null)
            {
                Func<Task> func = null;
                switch (operationType)
                {
                    case OperationType.Light:
                        if (lastVendingOperationSource.OperationType == OperationType.Pick && lastVendingOperationSource.Reason == "Inventory")
                        {
                            func = () => FlashLocationAsync(ItemLocation.FromSingleLocation(operationSettings), _apiClient, lastVendingOperationSource.Token);
                        }
                        break;

                    case OperationType.Mixed:
                        func = () => PerformSync(() => lastVendingOperationSource.IsActionRequested = true);
                        break;

                    case OperationType.Close:
                        func = () => PerformSync(() => lastVendingOperationSource.IsActionRequested = false);
                        break;
                }

                if (func != null)
                {
                    Task.Run(func);
                    return true;
                }
            }

            // The new source is published before the previous one is canceled. A request arriving
            // meanwhile therefore already sees the new operation. The canceled operation ends
            // quickly, so the consumer reaches the new action next.
            var currentOperationSource = new VendingOperationSource(operationType, operationSettings?.Reason);
            var previousOperationSource = Interlocked.Exchange(ref _lastOperationSource, currentOperationSource);
            previousOperationSource?.Cancel();

            Func<Task> action;
            switch (operationType)
            {
                case OperationType.Pick:
                case OperationType.Unlock:
                    // A Pick with reason Inventory covers every listed location; any other Pick or
                    // Unlock needs exactly one. Location parsing and validation run inside the
                    // lambda, on the consumer thread.
                    action = operationType == OperationType.Pick && operationSettings.Reason == "Inventory" ? (Func<Task>)(() => InventoryAsync(ItemLocation.FromManyLocations(operationSettings), _apiClient, currentOperationSource.Token)) : () => UnlockAsync(ItemLocation.FromSingleLocation(operationSettings), GetExpectedInitialLocationStatus(operationSettings), _apiClient, currentOperationSource, currentOperationSource.Token);
                    break;

                case OperationType.Open:
                    action = () => Task.CompletedTask;
                    break;

                case OperationType.Lock:
                    action = () => Task.CompletedTask;
                    break;

                case OperationType.Finish:
                    // Chosen from the reason of the operation this Finish replaces, not from the
                    // Finish settings.
                    action = previousOperationSource?.Reason == "Assign" ? (Func<Task>)(() => FinishAssignAsync(_apiClient, currentOperationSource.Token)) : () => FinishAsync(_apiClient, currentOperationSource.Token);
                    break;

                default:
                    throw new InvalidOperationException($"Operation '{operationType}' is not supported in '{nameof(MphAvc100Adapter)}'.");
            }

            _queue.Add(action);
            return true;
        }

        public override bool PickMany(PickOperationSettings operationSettings) => PerformOperation(OperationType.Pick, operationSettings);

        #endregion

        #region Dispose
        /// <summary>
        /// Stops the consumer loop. Operations still queued are not run.
        /// </summary>
        public override void Dispose()
        {
            _consumingCancellationTokenSource.Cancel();

            base.Dispose();
        }
        #endregion
    }
}
