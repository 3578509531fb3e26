/*
 * Base class for machine adapters. It stores the customer, device and storage-device ids once,
 * checks pick requests and raises adapter activity as MachineEvent notifications through
 * MachineEventOccured. CreateEvent stamps those ids onto every event, so Initialize must have run
 * before any event is fired. Subclasses implement PickMany and PerformOperation, then either call
 * FireEvent or FireCustomEvent directly, or hold one event with AddEvent and raise it later with
 * FireNextEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.VendingMachines.Contracts;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace Eldatix.TorvaNia.VendingMachines
{
    public abstract class AdapterBase : IMachineAdapter
    {
        #region Event
        public event EventHandler<MachineEvent> MachineEventOccured;
        #endregion

        #region Initialize
        /// <summary>
        /// IsInitialized reads DeviceId and StorageDeviceId. An override that does not set them
        /// leaves the adapter uninitialized, and every later Initialize calls OnInitialize again.
        /// </summary>
        protected virtual bool OnInitialize(InitializeSettings settings)
        {
            CustomerId = settings.CustomerId;
            DeviceId = settings.DeviceId;
            StorageDeviceId = settings.StorageDeviceId;
            return true;
        }

        /// <summary>
        /// Once IsInitialized is true, later calls return true without calling OnInitialize, even
        /// when the new settings carry different ids. The lock makes concurrent callers run this
        /// check one at a time.
        /// </summary>
        public bool Initialize(InitializeSettings settings)
        {
            // Adapter performs only one Initialize operation in app lifetime
            lock (InitializationLocker)
            {
                if (IsInitialized(settings))
                    return true;
                return OnInitialize(settings);
            }
        }

        /// <summary>
        /// The settings argument is ignored. The result depends only on DeviceId and
        /// StorageDeviceId, so a null, empty or whitespace value in either keeps the adapter
        /// uninitialized.
        /// </summary>
        public virtual bool IsInitialized(InitializeSettings s) => !string.IsNullOrWhiteSpace(DeviceId) && !string.IsNullOrWhiteSpace(StorageDeviceId);
        #endregion

        #region Context
        protected int CustomerId { get; set; }
        protected string DeviceId { get; set; }
        protected string StorageDeviceId { get; set; }

        protected MachineEvent CreateEvent()
        {
            return new MachineEvent
            {
                CustomerId = CustomerId,
                DeviceId = DeviceId,
                StorageDeviceId = StorageDeviceId
            };
        }

        public virtual object GetContext() => null;
        #endregion

        #region PickOperation
        public abstract bool PickMany(PickOperationSettings operationSettings);

        public abstract bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings);

        /// <summary>
        /// Throws when there are no locations, when there is more than one location and
        /// allowMoreLocations is false, or when several are allowed, allowDifferentLocations is
        /// false and the entries differ in Location or HardwareAddress. For example, entries 3/A
        /// and 3/B (HardwareAddress/Location) fail the last check, while two 3/A entries pass.
        /// PickLocations is enumerated several times, so a lazy sequence is evaluated again on each
        /// pass.
        /// </summary>
        protected void ValidatePickLocations(PickOperationSettings operationSettings, bool allowMoreLocations, bool allowDifferentLocations, string source)
        {

            if (operationSettings.PickLocations == null || operationSettings.PickLocations.Count() == 0)
                throw new Exception($"{source}: pick locations list is empty");

            if (!allowMoreLocations && operationSettings.PickLocations.Count() > 1)
            {
                // Only this case logs before throwing. The empty-list case and the mixed-location
                // case throw without a log entry.
                VendingMachinesEventSource.Log.Failure($"{source}: pick locations list contains more than one item (items count = {operationSettings.PickLocations.Count()}).");
                throw new Exception($"{source}: pick locations list contains more than one item (items count = {operationSettings.PickLocations.Count()}).");
            }

            if (allowMoreLocations && !allowDifferentLocations && operationSettings.PickLocations.Count() > 1)
            {
                if (operationSettings.PickLocations.Select(x => x.Location).Distinct().Count() > 1 || operationSettings.PickLocations.Select(x => x.HardwareAddress).Distinct().Count() > 1)
                {
                    throw new Exception($"{GetName()} pick from more locations is not allowed (requested locations: {string.Join(",", operationSettings.PickLocations.Select(x => $"{x.HardwareAddress}/{x.Location}"))}).");
                }
            }
        }
        #endregion

        #region ErrorHandling
        /// <summary>
        /// The setter is protected, so only adapters set the token. Callers can also write
        /// ErrorDescription and ErrorData.
        /// </summary>
        public string ErrorToken { get; protected set; }
        public string ErrorDescription { get; set; }
        public Dictionary<string, string> ErrorData { get; set; }

        public void ClearErrors()
        {
            ErrorToken = null;
            ErrorDescription = null;
            ErrorData = null;
        }
        #endregion

        #region Diagnostic
        /// <summary>
        /// Produces, for example, "MyAdapter [7, D1, S1]" from the runtime type name and the three
        /// ids.
        /// </summary>
        protected virtual string GetName()
            => GetType().Name + " [" + Description() + "]";

        protected string Description() => string.Format("{0}, {1}, {2}", CustomerId, DeviceId, StorageDeviceId);
        #endregion

        #region ComAccess
        /// <summary>
        /// Opens COMn only to discard pending input and output bytes, then closes it. Port numbers
        /// of zero or less are skipped. Any failure, such as the port already being open, is logged
        /// and swallowed, so the caller cannot tell whether the buffers were cleared.
        /// </summary>
        protected void ClearComCache(short comPortNo)
        {
            if (comPortNo <= 0) return;

            try
            {
                using (var serialPort = new SerialPort($"COM{comPortNo}"))
                {
                    VendingMachinesEventSource.Log.Info($"Clearing serial port buffer for 'COM{comPortNo}'");
                    serialPort.Open();
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    serialPort.Close();
                }
            }
            catch (Exception e)
            {
                VendingMachinesEventSource.Log.Failure($"Clear COM cache error: {e}");
            }
        }

        protected bool IsConfiguredComPortValid(short comPort)
        {
            if (comPort <= 0)
            {
                VendingMachinesEventSource.Log.Failure($"Calling initialization with invalid COM port: {comPort}");
                return false;
            }
            return true;
        }
        #endregion

        #region CustomEvents
        /// <summary>
        /// ComPortNumber and Quantity are copied only when set; otherwise the event keeps 0 for
        /// both, and RealQuantity stays null. Handlers run synchronously before the log line, so a
        /// handler that throws passes the exception to the caller and the entry is not logged.
        /// </summary>
        protected void FireEvent(EventType eventType, EventParams eventParams)
        {
            var e = CreateEvent();
            e.EventType = eventType;
            e.Location = eventParams.Location;
            e.LocationId = eventParams.LocationId;
            e.ItemId = eventParams.ItemId;
            e.LocationRule = eventParams.LocationRule;
            e.HardwareAddress = eventParams.HardwareAddress;
            if (eventParams.ComPortNumber != null)
                e.ComPortNumber = eventParams.ComPortNumber.Value;
            e.LocationCode = eventParams.LocationCode;
            e.EventContext = eventParams.EventContext;
            e.TransactionId = eventParams.TransactionId;
            if (eventParams.Quantity != null)
                e.Quantity = eventParams.Quantity.Value;
            if (eventParams.RealQuantity != null) e.RealQuantity = eventParams.RealQuantity;
            MachineEventOccured?.Invoke(this, e);
            VendingMachinesEventSource.Log.Info(
                $"{StorageDeviceId}: event {eventType} fired (location={eventParams.Location}, hw={eventParams.HardwareAddress}, item={eventParams.ItemId}, context={eventParams.EventContext})");
        }

        /// <summary>
        /// The serialized message sits in eventParams.EventContext only while the event fires and
        /// is then set to null, so any EventContext the caller had set is lost. A null or empty
        /// token array fires the event with no context.
        /// </summary>
        protected void FireCustomEvent(EventParams eventParams, string[] token, CustomVendingMessageType type = CustomVendingMessageType.Dialog,
            CustomVendingMessageSeverity severity = CustomVendingMessageSeverity.Info, Tuple<string, string>[] data = null)
        {
            eventParams.EventContext = BuildCustomMessage(token, type, severity, data);
            FireEvent(EventType.CustomVendingMessage, eventParams);
            eventParams.EventContext = null;
        }

        /// <summary>
        /// Type and Severity are stored as ints, so alias names collapse to their base values:
        /// POPUP and Error both give Type 1. A duplicate or null key in data makes Dictionary.Add
        /// throw, and the exception escapes before any event is fired.
        /// </summary>
        private string BuildCustomMessage(string[] token, CustomVendingMessageType type,
            CustomVendingMessageSeverity severity, Tuple<string, string>[] data)
        {
            if (token == null || token.Length == 0)
                return null;
            var result = new CustomVendingMachineMessage();
            result.Tokens = token;
            result.Type = (int)type;
            result.Severity = (int)severity;
            if (data != null && data.Length > 0)
            {
                result.Data = new Dictionary<string, string>();
                foreach (var item in data)
                {
                    result.Data.Add(item.Item1, item.Item2);
                }
            }
            return JsonConvert.SerializeObject(result);
        }
        #endregion

        #region Events Queue/slot implementation

        /// <summary>
        /// Per-instance lock, visible to subclasses so their own setup can be serialized with
        /// Initialize.
        /// </summary>
        protected object InitializationLocker { get; } = new object();

        /// <summary>
        /// Holds at most one pending event. AddEvent replaces the whole queue, so a second AddEvent
        /// before FireNextEvent discards the first event.
        /// </summary>
        private ConcurrentQueue<KeyValuePair<EventType, EventParams>> _expectedEvent;
        protected void AddEvent(EventType eventType, EventParams @event)
        {
            _expectedEvent = new ConcurrentQueue<KeyValuePair<EventType, EventParams>>();
            _expectedEvent.Enqueue(new KeyValuePair<EventType, EventParams>(eventType, @event));
        }
        /// <summary>
        /// Returns false with a default pair when nothing was added, after RemoveEvents, or once
        /// the queued event has been taken.
        /// </summary>
        protected bool GetEvent(out KeyValuePair<EventType, EventParams> valuePair)
        {
            valuePair = new KeyValuePair<EventType, EventParams>();
            if (_expectedEvent == null)
            {
                return false;
            }

            return _expectedEvent.TryDequeue(out valuePair);
        }
        protected void RemoveEvents()
        {
            _expectedEvent = null;
        }
        /// <summary>
        /// Raises and removes the held event. Returns false when none is waiting, so repeated calls
        /// raise it at most once.
        /// </summary>
        protected bool FireNextEvent()
        {
            KeyValuePair<EventType, EventParams> evnt;
            if (GetEvent(out evnt))
            {
                FireEvent(evnt.Key, evnt.Value);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// The base implementation releases nothing.
        /// </summary>
        public virtual void Dispose()
        {
            // need to override to implement IMachineAdapter's maintain
        }

        protected virtual bool OnFinish(string columnId = null, bool dispose = true)
        {
            return true;
        }
    }
}
