// Stand-in for the Galrito CompactTalk client library (not the real library). It keeps one
// in-memory Galrito Compact lift instead of talking to a CompactTalk server.
using System;
using System.Collections.Generic;
using System.Linq;
using Galrito.CompactTalk.Framework.Devices;
using Galrito.CompactTalk.Framework.OrderManagement;
using Galrito.CompactTalk.Framework.Services;

namespace Galrito.CompactTalk.Client
{
    public delegate void OnException(string message, string details);

    public class CTConnection : IDisposable
    {
        public event OnOrderStatusChanged OnOrderStatusChanged;
        public event OnQueueChanged OnQueueChanged;
        public event OnAckRequest OnClientAckRequest;
        public event Action<CTOrderReturnedEvent> OnOrderReturned;
        public event EventHandler OnConnectionLost;
        public event Action<CTStopCodesChangedEvent> OnStopCodesChanged;
        public event OnServiceManagerStateChanged OnServiceStateChanged;
        public event OnException OnException;

        public bool Connected { get; private set; }

        public CTCommand Command { get; private set; }

        public void Connect(string ipAddress, int port, int timeout)
        {
            Command = new CTCommand(this);
            Connected = true;
        }

        public void Disconnect()
        {
            Connected = false;
            Command = null;
        }

        public void Dispose() => Disconnect();

        internal void RaiseStatusChanged(PickOrder order, OrderStatus oldStatus) =>
            OnOrderStatusChanged?.Invoke(new CTOrderStatusChangeEvent((PickOrder)order.Clone(), oldStatus));

        internal void RaiseQueueChanged(OrderQueueChangeType type, PickOrder order) =>
            OnQueueChanged?.Invoke(new CTQueueChangeEvent(type, (PickOrder)order.Clone()));

        internal void RaiseOrderReturned(PickOrder order) =>
            OnOrderReturned?.Invoke(new CTOrderReturnedEvent(order.Id, order.TransId, order.AckQuantity));
    }

    /// <summary>
    /// The commands of the connection. One elevator ("1") with one opening; a queued order brings
    /// its tray to the opening at once (AtPlace); an acknowledge returns it (TaskDone) and the
    /// delivered order (Accepted) leaves the queue.
    /// </summary>
    public class CTCommand
    {
        private readonly CTConnection _connection;
        private readonly List<PickOrder> _orders = new List<PickOrder>();
        private readonly Dictionary<string, Dictionary<int, Box[]>> _trays = new Dictionary<string, Dictionary<int, Box[]>>();
        private int _nextOrderId = 1;

        internal CTCommand(CTConnection connection)
        {
            _connection = connection;
        }

        public Version Version { get; } = new Version(1, 0);

        public ElevatorInfo[] GetElevatorInfo() => new[]
        {
            new ElevatorInfo
            {
                Id = "1",
                ServicePath = "1",
                Status = ServiceState.Running,
                OpeningInfo = new[] { new OpeningInfo { Enabled = true, Mode = OpeningMode.EmptyRemoval } },
            }
        };

        public void AddTrayConfig(string elevatorId, int tray, Box[] boxes)
        {
            lock (_orders)
            {
                if (!_trays.TryGetValue(elevatorId, out var trays))
                    _trays[elevatorId] = trays = new Dictionary<int, Box[]>();
                trays[tray] = boxes;
            }
        }

        public int AddToQueue(string transId, string elevatorId, int tray, string trayCoord, int opening, string artNo, string artDescr,
            OrderMode mode, int noReturnOfTray, int priority, string job, float quantity, string currentBoxName,
            string info1, string info2, string info3, string info4, string info5, bool activate)
        {
            PickOrder order;
            lock (_orders)
            {
                order = new PickOrder
                {
                    Id = _nextOrderId++, TransId = transId, ElevatorName = elevatorId, TrayNo = tray, TrayCoord = trayCoord,
                    ServiceOpening = opening, ArtNo = artNo, ArtDescr = artDescr, Mode = mode, NoReturnOfTray = noReturnOfTray,
                    Priority = priority, Job = job, Quantity = quantity, CurrentBoxName = currentBoxName, Info1 = info1,
                    Status = OrderStatus.Posted, CreatedTime = DateTime.Now,
                };
                _orders.Add(order);
            }

            _connection.RaiseQueueChanged(OrderQueueChangeType.OrderAdded, order);
            SetStatus(order, OrderStatus.AtPlace);
            return order.Id;
        }

        public PickOrder[] GetOrders()
        {
            lock (_orders)
                return _orders.Select(x => (PickOrder)x.Clone()).ToArray();
        }

        /// <summary>
        /// Acknowledges the order at place at this elevator's opening: the task is done and the
        /// tray goes back.
        /// </summary>
        public void ExtAckOrder(string elevatorId, int opening, float quantity, bool usePanelQuantity)
        {
            PickOrder order;
            lock (_orders)
                order = _orders.FirstOrDefault(x => x.ElevatorName == elevatorId && x.ServiceOpening == opening && x.Status == OrderStatus.AtPlace);
            if (order == null)
                return;

            order.ExtAckQuantity = quantity;
            order.AckQuantity = quantity;
            order.ExternallyAcknowledged = true;
            SetStatus(order, OrderStatus.TaskDone);
            _connection.RaiseOrderReturned(order);

            // The tray is back: the order is delivered and leaves the queue.
            SetStatus(order, OrderStatus.Accepted);
            lock (_orders)
                _orders.Remove(order);
            _connection.RaiseQueueChanged(OrderQueueChangeType.OrderDeleted, order);
        }

        public void PauseService(string servicePath)
        {
        }

        public void ResumeService(string servicePath)
        {
        }

        public void ReturnTrays(string servicePath)
        {
            PickOrder[] atPlace;
            lock (_orders)
                atPlace = _orders.Where(x => x.ElevatorName == servicePath && x.Status == OrderStatus.AtPlace).ToArray();
            foreach (var order in atPlace)
                SetStatus(order, OrderStatus.WasAtPlace);
        }

        public void ClearOrderQueue(string servicePath)
        {
            PickOrder[] removed;
            lock (_orders)
            {
                removed = _orders.Where(x => x.ElevatorName == servicePath).ToArray();
                _orders.RemoveAll(x => x.ElevatorName == servicePath);
            }
            foreach (var order in removed)
                _connection.RaiseQueueChanged(OrderQueueChangeType.OrderDeleted, order);
        }

        private void SetStatus(PickOrder order, OrderStatus status)
        {
            var old = order.Status;
            order.Status = status;
            _connection.RaiseStatusChanged(order, old);
        }
    }
}
