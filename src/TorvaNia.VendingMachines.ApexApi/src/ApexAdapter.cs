/*
 * Runs pick operations for an Apex vending device and turns device messages into adapter events.
 * PickMany registers an operation in PickSync under a random barcode and a generated last name,
 * adds an unarmed timer for it, and asks AdapterManipulationApi to create the temporary user and
 * promote the device; on success it fires UpdateStarted. Messages arrive through
 * AdapterNotificationClient: ValidationHandler checks them against PickSync, and
 * NotificationHandler records a transaction, removes the user and arms the timer. The timer
 * callback then fires LocationClosed with all collected transactions. A cancel removes the user,
 * fires UpdateAborted and drops the operation. InitializeApexApi must succeed before PickMany so
 * that Api exists.
 */
using System.Threading;

namespace TorvaNia.VendingMachines.ApexApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Integration.Apex;
    using Eldatix.TorvaNia.Integration.Apex.Client;
    using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
    using Eldatix.TorvaNia.Integration.Apex.Client.Models;
    using Eldatix.TorvaNia.VendingMachines;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    public abstract partial class ApexAdapter : AdapterBase
    {
        protected AdapterNotificationClient NotificationClient;

        protected AdapterManipulationApi Api;

        protected string SerialNo { get; set; }

        private PickSync _pickSync;

        protected bool CancelPickManyRequested { get; set; }

        /// <summary>
        /// Keyed by the OperationItem reference. PickMany creates each timer unarmed, and only
        /// ResetLocationTimer starts it. Entries are removed when the timer fires, on cancel, or
        /// when dispensing fails.
        /// </summary>
        private readonly Dictionary<OperationItem, Timer> _operatoinTimers = new Dictionary<OperationItem, Timer>();

        /// <summary>
        /// Guards the timer dictionary, operation transaction lists and PickMany.
        /// </summary>
        protected object _syncRoot = new object();

        public ApexAdapter()
        {
            this._pickSync = new PickSync(this.GetName());
        }

        /// <summary>
        /// The notification client and Api are created once and reused, and Initialize on an
        /// already initialized Api returns true at once. GetApexCredentials throws when the id or
        /// secret claim is missing and returns null for empty claims.
        /// </summary>
        protected bool InitializeApexApi(int customerId, IReadOnlyCollection<Tuple<string, string>> claims)
        {
            if (this.NotificationClient == null)
            {
                this.NotificationClient = new AdapterNotificationClient();
                this.NotificationClient.Subscribe(this.NotificationHandler, this.ValidationHandler);
            }

            var credentials = ClientCredentials.GetApexCredentials(claims);
            if (this.Api == null)
            {
                this.Api = new AdapterManipulationApi();
            }

            return this.Api.Initialize(this.GetName(), this.SerialNo, credentials, customerId);
        }

        /// <summary>
        /// A non-empty employee id decides alone and is matched against barcodes. Otherwise the
        /// user name must contain the last name of a registered operation. When both are empty, the
        /// result is false.
        /// </summary>
        public bool ValidationHandler(string employeeId, string userName)
        {
            if (!string.IsNullOrWhiteSpace(employeeId))
            {
                return this._pickSync.ExistsBarCode(employeeId);
            }

            return !string.IsNullOrWhiteSpace(userName) && this._pickSync.ExistsUserName(userName);
        }

        public async Task NotificationHandler(NotificationMessage message, System.Threading.CancellationToken token)
        {
            // After a cancel, messages are ignored until the next PickMany clears the flag.
            if (CancelPickManyRequested)
            {
                return;
            }

            OperationItem operation = this._pickSync.ForMessage(message);
            if (operation == null)
            {
                VendingMachinesEventSource.Log.Info($"{this.GetName()}: Vending operation does not exist for employee '{message.EmployeeId}' and user '{message.UserName}'");
                return;
            }

            // Uses the text after the last '-' of the SKU, so "X-12" gives
            // "Stock.StockLocation12"; a SKU without '-' is used whole.
            var stockLocationId = $"Stock.StockLocation{message.ProductSku.Split('-').Last()}";

            lock (this._syncRoot)
            {
                operation.Transactions.Add(new OperationTransaction()
                {
                    Id = message.Id,
                    CustomerId = message.CustomerId,
                    StockLocationId = stockLocationId,
                    QtyDispensed = message.QtyDispensed,
                    StorageDeviceId = message.StorageDeviceId
                });
            }

            // Only the first message for an operation removes the user, because RemoveUserAsync
            // skips later calls for the same barcode and last name.
            await this.Api.RemoveUserAsync(this.GetName(), operation.BarCode, operation.LastName, base.StorageDeviceId);

            // Each message restarts the countdown, so the location is reported closed only once
            // messages stop for 1.5 seconds.
            ResetLocationTimer(operation);

            VendingMachinesEventSource.Log.Info(
                $"{this.GetName()}: Location closed event was sent for '{operation.LastName}', quantity dispensed '{message.QtyDispensed}'");
        }

        /// <summary>
        /// Change(1500, -1) makes the timer fire once after 1500 ms with no repeat. An operation
        /// without a timer, because it was cancelled or already closed, is ignored.
        /// </summary>
        private void ResetLocationTimer(OperationItem operation)
        {
            lock (this._syncRoot)
            {
                if (operation == null || !this._operatoinTimers.ContainsKey(operation))
                {
                    return;
                }

                this._operatoinTimers[operation].Change(1500, -1);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread under the same lock as the transaction add, so no
        /// transaction arrives while the event is built. LocationCloseFired and the dictionary
        /// check limit the event to one per operation. The transactions are copied to an array and
        /// serialized as the event context.
        /// </summary>
        private void LocationClosedTimerCallback(object state)
        {
            lock (this._syncRoot)
            {
                OperationItem operation = state as OperationItem;

                if (operation == null)
                {
                    return;
                }

                if (!operation.LocationCloseFired && this._operatoinTimers.ContainsKey(operation))
                {
                    this.FireEvent(operation.BarCode, operation.Transactions.ToArray(), EventType.LocationClosed);
                    operation.LocationCloseFired = true;
                }

                // The timer is removed even when no event fired, so a later message for this
                // operation cannot restart it.
                this.DisposeTimer(operation);
            }
        }

        /// <summary>
        /// Callers hold the lock. An operation without a timer is left as it is.
        /// </summary>
        private void DisposeTimer(OperationItem operation)
        {
            if (this._operatoinTimers.TryGetValue(operation, out var timer))
            {
                timer.Dispose();
                this._operatoinTimers.Remove(operation);
            }
        }

        /// <summary>
        /// The lock is held for the whole call, including the blocking wait on DispenseAsync, so
        /// messages and timer callbacks wait until it returns. StartLocationFlow throws when the
        /// location is still in use, and only the first pick location is dispensed.
        /// </summary>
        public override bool PickMany(PickOperationSettings operationSettings)
        {
            lock (this._syncRoot)
            {
                this.CancelPickManyRequested = false;

                this.ValidatePickLocations(operationSettings, false, false, this.GetName());

                var barCode = ApexHelper.GenerateBarcode();
                var lastName = ApexHelper.GenerateLastName(this.CustomerId);

                var operation = this._pickSync.StartLocationFlow(operationSettings, barCode, lastName);

                // Created with due time and period -1, so the timer never fires until
                // ResetLocationTimer arms it.
                this._operatoinTimers.Add(
                    operation,
                    new Timer(this.LocationClosedTimerCallback, operation, -1, -1));

                var pickLocation = operationSettings.PickLocations.First();

                var allocationInstanceName = ApexHelper.GetAllocationInstanceName(
                    this.CustomerId,
                    this.StorageDeviceId,
                    pickLocation.LocationId);

                bool dispensed = false;
                try
                {
                    dispensed = this.Api.DispenseAsync(this.GetName(), allocationInstanceName, this.StorageDeviceId, barCode, lastName).Result;
                }
                finally
                {
                    // Covers both a false result and an exception from DispenseAsync, which Result
                    // wraps in an AggregateException. The exception still propagates after the
                    // timer and operation are dropped.
                    if (!dispensed)
                    {
                        this.DisposeTimer(operation);
                        this._pickSync.Remove(barCode);
                    }
                }

                if (!dispensed)
                {
                    return false;
                }

                FireEvent(barCode, null, EventType.UpdateStarted);
                VendingMachinesEventSource.Log.Info($"{this.GetName()}: Location opening code '{barCode}' was sent");
                return true;
            }
        }

        /// <summary>
        /// ForBarCode throws for a barcode no longer in PickSync, so a caller must fire before
        /// removing the operation. Location data comes from the operation's current location, and
        /// the barcode becomes LocationCode.
        /// </summary>
        protected void FireEvent(string barcode, object eventContext, EventType eventType)
        {
            OperationItem operation = _pickSync.ForBarCode(barcode);
            EventParams eventParams = new EventParams
            {
                Location = operation.CurrentLocation.Location,
                LocationId = operation.CurrentLocation.LocationId,
                ItemId = operation.CurrentLocation.ItemId,
                LocationRule = operation.CurrentLocation.LocationRule,
                HardwareAddress = operation.CurrentLocation.HardwareAddress,
                LocationCode = barcode,
                EventContext = eventContext != null ? JsonConvert.SerializeObject(eventContext) : null
            };

            base.FireEvent(eventType, eventParams);

            VendingMachinesEventSource.Log.Info(
                $"{this.GetName()}: {eventType} event fired for location: '{operation.CurrentLocation.Location}' / '{operation.CurrentLocation.LocationId}', item: '{operation.CurrentLocation.ItemId}', code: '{barcode}'");
        }

        public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
        {
            // Runs before the switch, so every operation type needs at least one pick location.
            // Cancel and CancelPickMany take the same path, and any other type returns true
            // without action.
            this.ValidatePickLocations(operationSettings, false, false, this.GetName());
            var pickLocation = operationSettings.PickLocations.First();

            switch (operationType)
            {
                case OperationType.PickOperation:
                    return this.PickMany(operationSettings);
                case OperationType.Cancel:
                    {
                        return this.CancelPickManyAsync(pickLocation.HardwareAddress, pickLocation.Location).Result;
                    }
            }

            if (operationType == OperationType.CancelPickMany)
            {
                return this.CancelPickManyAsync(pickLocation.HardwareAddress, pickLocation.Location).Result;
            }

            return true;
        }

        /// <summary>
        /// Sets the cancel flag first so that messages arriving meanwhile are ignored. When no
        /// operation holds the location, it logs and still returns true. Errors are logged and
        /// swallowed, and the result is always true.
        /// </summary>
        private async Task<bool> CancelPickManyAsync(string hardwareAddress, string location)
        {
            try
            {
                this.CancelPickManyRequested = true;
                VendingMachinesEventSource.Log.Info($"{GetName()}: Cancel pickMany operation is requested.");

                var operation = _pickSync.ForLocation(location);
                if (operation == null)
                {
                    VendingMachinesEventSource.Log.Failure($"{GetName()}: Vending operation does not exists for location '{location}'");
                    return true;
                }

                await this.Api.RemoveUserAsync(this.GetName(), operation.BarCode, operation.LastName, base.StorageDeviceId);

                this.FireEvent(operation.BarCode, null, EventType.UpdateAborted);
                lock (this._syncRoot)
                {
                    this.DisposeTimer(operation);
                }

                // Removed only after FireEvent, which needs the operation to look up its location.
                this._pickSync.Remove(operation.BarCode);

                VendingMachinesEventSource.Log.Info($"{GetName()}: User '{operation.BarCode}' removed on CancelPickMany");
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"{GetName()}: cancelPickMany error: {e.Message}, {e.StackTrace}");
            }

            return true;
        }

        /// <summary>
        /// Stops message delivery first, then disposes and clears every remaining operation timer.
        /// </summary>
        public override void Dispose()
        {
            if (this.NotificationClient != null)
            {
                this.NotificationClient.Dispose();
                this.NotificationClient = null;
            }

            foreach (Timer timer in this._operatoinTimers.Values)
            {
                timer.Dispose();
            }

            this._operatoinTimers.Clear();
        }
    }
}
