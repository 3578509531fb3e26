/*
 * Drives a remote machine through a lazily created CTConnection. Public methods connect on demand,
 * issue commands such as queueing, acknowledging, returning trays and pushing tray layouts, and
 * read back orders and elevator info. Order state comes from the connection's status and queue
 * events, which feed a shared OrderCache. IsTrayReady, IsAtPlace, WaitForConfirmCancel and the
 * confirm methods read that cache. Tray layouts sent to the machine are mirrored in a
 * TrayConfiguration so that an unchanged layout is not resent. The other connection events only
 * write log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Galrito.CompactTalk;
using Galrito.CompactTalk.Client;
using Galrito.CompactTalk.Framework;
using Galrito.CompactTalk.Framework.Devices;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
	internal partial class Galrito: IDisposable
	{
		/// <summary>
		/// Created and wired to its event handlers only through the CT property. Dispose nulls it,
		/// so the next CT access builds a fresh connection.
		/// </summary>
		private CTConnection _ct;
		/// <summary>
		/// Filled by CT_OnOrderStatusChanged, pruned by CT_OnQueueChanged and emptied by
		/// CleanOpening.
		/// </summary>
		private OrderCache _orderCache;
		
		/// <summary>
		/// Last tray layout loaded per elevator, used to skip repeated AddTrayConfig calls. It is
		/// reset to empty when an update fails.
		/// </summary>
		private TrayConfiguration _trayConfiguration;

		/// <summary>
		/// Read by Connect on each connect attempt, so they must be set before the first command
		/// runs.
		/// </summary>
		public string IPAddress { get; set; }
		public int PortNo { get; set; }
		
        public string Id { get; set; }

        public Galrito()
		{
			_orderCache = new OrderCache();
			_trayConfiguration = new TrayConfiguration();
		}

		public bool IsTrayReady(int orderId) => _orderCache.HasAtPlace(orderId);

		/// <summary>
		/// When false, WaitForConfirmCancel ignores finished tasks and may switch to the cache's
		/// current order instead of the requested one.
		/// </summary>
		public bool AllowMachineAction { get; set; } = true;

		/// <summary>
		/// Polls the order cache every 500 ms until the order's task is done or the token is
		/// cancelled, and the task only counts while AllowMachineAction is true. There is no
		/// timeout, so without a token the loop ends only when the task finishes.
		/// </summary>
		public ConfirmResult WaitForConfirmCancel(int orderId, CancellationTokenSource tokenSource)
		{
			var lastSecond = -1;

			while (true)
			{
				if (AllowMachineAction && _orderCache.HasTaskDone(orderId))
				{
					break;
				}

				if (tokenSource?.IsCancellationRequested == true)
				{
					VendingMachinesEventSource.Log.Info($"{Name}: waiting for confirm/cancel with result: CANCELLED BY SFI (order={orderId})");
					return ConfirmResult.Canceled;
				}

				// Logs at most once during each second whose value is a multiple of 5, such as :05
				// and :10. lastSecond stops the two 500 ms polls inside that second from both
				// logging.
				if (DateTimeOffset.Now.Second % 5 == 0)
				{
					if (lastSecond != DateTimeOffset.Now.Second)
					{
						VendingMachinesEventSource.Log.Info($"{Name}: waiting for confirm/cancel (order={orderId})");
						lastSecond = DateTimeOffset.Now.Second;
					}
				}

				Thread.Sleep(500);
				// If the awaited order has left the cache while machine actions are suppressed,
				// the wait follows the cache's current order instead. The result and log lines
				// then refer to that new id.
				if (_orderCache.Current != null && !AllowMachineAction && !_orderCache.Exists(orderId))
				{
					orderId = _orderCache.Current.Id;
					VendingMachinesEventSource.Log.Info($"{Name}: changing order when no machine action occured (new order={orderId})");
				}
			}
			// A cancellation that arrives in the same pass as a finished task still reports
			// Canceled.
			if (tokenSource?.IsCancellationRequested == true)
			{
				VendingMachinesEventSource.Log.Info($"{Name}: waiting for confirm/cancel with result: CANCELLED BY SFI (order={orderId})");
                return ConfirmResult.Canceled;
			}
			VendingMachinesEventSource.Log.Info($"{Name}: waiting for confirm/cancel with result: CONFIRMED (order={orderId})");
            return ConfirmResult.Confirmed;
		}
        
		/// <summary>
		/// Acknowledges the cached current order only if the machine's own order list shows an
		/// AtPlace order at the same elevator and opening. The match ignores the order id, and
		/// nothing happens when the cache is empty.
		/// </summary>
		public void ConfirmAction()
		{
			if (_orderCache.IsEmty)
			{
				return;
			}
			
			Connect();
			
			var order = _orderCache.Current;
			var orders = GetOrders();
			
			if (!orders.Any(x => x.ElevatorName == order.Elevator && x.ServiceOpening == order.OpeningNo && x.Status == OrderStatus.AtPlace))
			{
				return;
			}

            AckOrder(order.Elevator, order.OpeningNo, order.Quantity, order.Id);
		}

        /// <summary>
        /// Issues PickTray again for the cached current order's elevator, tray, opening, quantity,
        /// box and item, changing only the description. It does nothing when the cache is empty.
        /// </summary>
        public void ReplaceOrderWithDescription(string description)
        {
            if (_orderCache.IsEmty)
            {
                return;
            }
            
            Connect();

            var order = _orderCache.Current;
            
            PickTray(order.Elevator, order.TrayNo, order.OpeningNo, order.Quantity, order.BoxName, order.ItemName,
                description, null, order.Mode, false);
		}

        /// <summary>
        /// Checks only the locally cached current order, not the machine. Both AtPlace and Closing
        /// count as at place.
        /// </summary>
        public bool IsAtPlace(string elevatorId, int trayNo, int openingNo)
        {
            var current = _orderCache.Current;
            
            return current != null && current.Elevator == elevatorId && current.TrayNo == trayNo && current.OpeningNo == openingNo && (current.Status == OrderStatus.AtPlace || current.Status == OrderStatus.Closing);
		}

		/// <summary>
		/// Acknowledges each undelivered order on the elevator, other than leftOrderId, that is
		/// AtPlace or Closing, then re-reads the machine's list once a second until none remain.
		/// With timeoutSecs 30, the loop acks, sleeps, refetches and decrements 30 times. On the
		/// 31st pass it acks once more, logs the leftovers and returns.
		/// </summary>
		private void ConfirmRemainingOrders(string elevatorId, int leftOrderId, int timeoutSecs = 30)
		{
			var orders = GetOrders().Where(x => x.ElevatorName == elevatorId && x.Id != leftOrderId && x.Status != OrderStatus.Delivered).ToArray();
			var timeout = timeoutSecs;

			while (orders.Count() > 0)
			{
				foreach (var order in orders.Where(x => x.Status == OrderStatus.AtPlace || x.Status == OrderStatus.Closing))
                {
                    AckOrder(order.ElevatorName, order.ServiceOpening, (int)order.Quantity, order.Id);
                }

				if (timeout <= 0)
				{
					VendingMachinesEventSource.Log.Info($"{Name}: {nameof(ConfirmRemainingOrders)} timeout reached: elevator={elevatorId}, currentOrder={leftOrderId} (timeout={timeoutSecs})");

					foreach (var order in orders)
					{
						VendingMachinesEventSource.Log.Info($"{Name}: inconfirmed order: {order.Id}, status={order.Status}");
					}

					return;
				}

				Thread.Sleep(1000);
				orders = GetOrders().Where(x => x.ElevatorName == elevatorId && x.Id != leftOrderId && x.Status != OrderStatus.Delivered).ToArray();
				timeout--;
            }
		}

        /// <summary>
        /// A blank elevatorId targets the ServicePath of every elevator; otherwise the id itself is
        /// used as the path.
        /// </summary>
        public void CleanOpening(string elevatorId)
        {
            Connect();

            var servicePaths = new List<string>();

            if (string.IsNullOrWhiteSpace(elevatorId))
            {
                servicePaths.AddRange(GetElevatorInfo().Select(x => x.ServicePath));
            }
            else
            {
                servicePaths.Add(elevatorId);
            }

            void callCleanRoutines()
            {
                foreach (var servicePath in servicePaths)
                {
                    VendingMachinesEventSource.Log.Info($"{Name}: cleanOpening for '{servicePath}'");
                    // The four commands run in this order for each path. An exception in any of
                    // them ends the loop before later paths are handled and before the local cache
                    // is cleared.
                    CT.Command.PauseService(servicePath);
                    CT.Command.ReturnTrays(servicePath);
                    CT.Command.ClearOrderQueue(servicePath);
                    CT.Command.ResumeService(servicePath);
                }
            }

            callCleanRoutines();
            _orderCache.Clear();
		}

        /// <summary>
        /// Returns true only if the elevator exists, its service is Running and its first opening
        /// is enabled in EmptyRemoval mode. Each failed check logs a warning and returns false, and
        /// only opening index 0 is examined.
        /// </summary>
        public bool CheckMachineState(string elevatorId)
		{
			Connect();

			var info = GetElevatorInfo().Where(x => x.Id == elevatorId).FirstOrDefault();

            if (info == null)
			{
				VendingMachinesEventSource.Log.Warning($"{Name}: checkMachineState error: elevator '{elevatorId}' was not found");
				return false;
			}

            if (info.Status != global::Galrito.CompactTalk.Framework.Services.ServiceState.Running)
			{
				VendingMachinesEventSource.Log.Warning($"{Name}: checkMachineState error: invalid elevator status (elevator='{elevatorId}', status={info.Status})");
				return false;
			}

			if (info.OpeningInfo == null || !info.OpeningInfo.Any())
			{
				VendingMachinesEventSource.Log.Warning($"{Name}: checkMachineState error: no opening is available (elevator='{elevatorId}'");
				return false;
			}

			if (!info.OpeningInfo[0].Enabled || info.OpeningInfo[0].Mode != OpeningMode.EmptyRemoval)
			{
				VendingMachinesEventSource.Log.Warning($"{Name}: checkMachineState error: invalid opening state: enabled={info.OpeningInfo[0].Enabled}, mode={info.OpeningInfo[0].Mode} (elevator='{elevatorId}'");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Compares against the cached layout, not against the machine.
		/// </summary>
		public bool IsConfigurationChanged(string elevatorId, StorageModuleInfo[] storageModules)
		{
			return !_trayConfiguration.IsEqual(elevatorId, storageModules);
		}

		/// <summary>
		/// Sends AddTrayConfig only for trays whose number appears as a module Id. Null, empty or
		/// unchanged input returns without any call.
		/// </summary>
		public void UpdateTrays(string elevatorId, StorageModuleInfo[] storageModules)
		{
			//if storageModules collection is empty then preserve current configuration (handling backend exceptions)
			if (storageModules == null || !storageModules.Any() || _trayConfiguration.IsEqual(elevatorId, storageModules))
            {
                return;
            }

			try
			{
				// The layout is cached before sending, so a failure partway through would leave
				// the cache claiming the new layout. The catch resets it so the next call compares
				// against an empty layout and resends.
				_trayConfiguration.Load(elevatorId, storageModules);

				Connect();
				
				// Each module Id goes through int.Parse, so a non-numeric Id throws and takes the
				// catch path.
				foreach(var tray in _trayConfiguration.Trays(elevatorId))
				{
					//if configuration is not fully specified then preserve current configuration for missing trays
					if (storageModules.Any(x => tray.TrayNo == int.Parse(x.Id)))
					{
						VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Command.AddTrayConfig)} elevator={elevatorId}/tray={tray.TrayNo}/boxes={tray.Boxes.Length}");
						CT.Command.AddTrayConfig(elevatorId, tray.TrayNo, tray.Boxes);
					}
				}
			}
			catch (Exception ex)
			{
				VendingMachinesEventSource.Log.Failure($"{Name}: updateTrays error: {ex}");
				_trayConfiguration = new TrayConfiguration();
				throw;
			}
		}
		
		public Version GetVersion()
		{
			Connect();

			return CT.Command.Version;
		}

		/// <summary>
		/// Queues one order and returns the id assigned by AddToQueue. An explicit mode wins;
		/// otherwise the reason string is mapped by ParseModeFromReason.
		/// </summary>
		private int PlaceOrder(
			string elevatorId, int trayNo, int openingNo, int quantity, string boxName, 
			string itemName, string itemDescr, string reason, OrderMode? mode = null)
		{
			var orderId = CT.Command.AddToQueue(
				null, elevatorId, trayNo, string.Empty, openingNo,
				itemName, itemDescr, 
				mode.HasValue ? mode.Value : ParseModeFromReason(reason), 1, 1,
				string.Empty, quantity, boxName, string.Empty, string.Empty,
				string.Empty, string.Empty, string.Empty, true);

			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Command.AddToQueue)} elevator={elevatorId}, tray={trayNo}, opening={openingNo}, quantity={quantity}, item='{itemName}'/'{itemDescr}', boxName='{boxName}' (order: {orderId})");

            return orderId;
		}

        /// <summary>
        /// Maps the listed reason words to Removal or Delivery, and any other value, including
        /// null, to Service. For example, "Restock" gives Delivery and "Pick" gives Service.
        /// </summary>
        private OrderMode ParseModeFromReason(string reason)
		{
			switch (reason)
			{
				case "Inventory":
				case "Show":
				case "Adjustment":
					return OrderMode.Removal;
				case "Assign":
				case "Return":
				case "Restock":
				case "Recycle":
					return OrderMode.Delivery;
				default:
					return OrderMode.Service;
			}
		}

		/// <summary>
		/// Skips the call when CT already reports a connection, so each command can call this
		/// freely. Reading CT here also creates the connection on first use.
		/// </summary>
		private void Connect()
		{
			if (CT.Connected) return;
			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Connect)} ip={IPAddress}, port={PortNo}");
			CT.Connect(IPAddress, PortNo, 0);
		}

        /// <summary>
        /// Leaves the CTConnection object alive, so a later Connect reuses it with its handlers
        /// still attached.
        /// </summary>
        public void Disconnect()
		{
			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Disconnect)}");
			CT.Disconnect();
		}

        /// <summary>
        /// The next CT access afterwards creates and wires a new connection, so the instance can
        /// still be used.
        /// </summary>
        public void Dispose()
        {
			_ct?.Dispose();
			_ct = null;
        }

		/// <summary>
		/// Subscribes all event handlers once, when the connection is created, so repeated access
		/// never adds duplicate handlers.
		/// </summary>
		private CTConnection CT
		{
			get
			{
				if (_ct == null)
				{
					_ct = new CTConnection();
					_ct.OnOrderStatusChanged += CT_OnOrderStatusChanged;
					_ct.OnQueueChanged += CT_OnQueueChanged;
					_ct.OnClientAckRequest += CT_OnClientAckRequest;
					_ct.OnOrderReturned += CT_OnOrderReturned;
					_ct.OnConnectionLost += CT_OnConnectionLost;
					_ct.OnStopCodesChanged += CT_OnStopCodesChanged;
					_ct.OnServiceStateChanged += CT_OnServiceStateChanged;
					_ct.OnException += CT_OnException;
				}

                return _ct;
            }
		}

		private void CT_OnException(string message, string details)
		{
			VendingMachinesEventSource.Log.Info($"{Name} Exception event message={message}, details={details}");
		}

		private void CT_OnServiceStateChanged(CTServiceStateChangedEvent evt)
		{
			VendingMachinesEventSource.Log.Info($"{Name} ServiceStateChanged event newState={evt.NewState}, (oldState={evt.OldState}), error='{evt.ErrorText}' [service {evt.ServiceDescriptor.Id} type={evt.ServiceDescriptor.Type} path={evt.ServiceDescriptor.Path}]");
		}

		private void CT_OnStopCodesChanged(CTStopCodesChangedEvent evt)
		{
			VendingMachinesEventSource.Log.Info($"{Name} StopCodesChanged event ({evt.Timestamp})");

			foreach(var stopCode in evt.StopCodes)
			{
				VendingMachinesEventSource.Log.Info($"{Name}: stopCode {stopCode.Code} - {stopCode.Cause}");
			}
		}

		private void CT_OnConnectionLost(object sender, EventArgs e)
		{
			VendingMachinesEventSource.Log.Info($"{Name} ConnectionLost event");
		}

		private void CT_OnOrderReturned(CTOrderReturnedEvent evt)
		{
			VendingMachinesEventSource.Log.Info($"{Name} OrderReturned event: order={evt.OrderId}, quantity={evt.AckQuantity}, transId={evt.TransId}");
		}

		private void CT_OnClientAckRequest(CTAckRequestEvent evt)
		{
			VendingMachinesEventSource.Log.Info($"{Name} ClientAckRequest event: order={evt.Order?.Id}, orderStatus={evt.Order?.Status}");
		}

		private void CT_OnQueueChanged(CTQueueChangeEvent evt)
        {
            VendingMachinesEventSource.Log.Info($"{Name} QueueChanged event: type={evt.ChangeType}, order={evt.Order?.Id}, orderStatus={evt.Order?.Status}");

			// Removed queue entries are dropped from the cache, which stops IsTrayReady and the
			// Exists check in WaitForConfirmCancel from seeing them.
			if (evt.ChangeType == OrderQueueChangeType.Removed)
			{
				_orderCache.Remove(evt.Order.Id);
			}
		}
		private void CT_OnOrderStatusChanged(CTOrderStatusChangeEvent evt)
		{
			VendingMachinesEventSource.Log.Info($"{Name} OrderStatusChanged event: oldStatus={evt.OldStatus}, newStatus={evt.Order.Status}, order={evt.Order.Id}");			
			// Each status change is passed to the cache, which the polling methods read.
			_orderCache.Update(evt.Order);
		}
		
        private void AckOrder(string elevatorId, int openingNo, int quantity, int orderId)
		{
			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Command.ExtAckOrder)} elevator={elevatorId}, opening={openingNo}, quantity={quantity} (order: {orderId})");
			// Uses a null-conditional call on Command, so the acknowledgement is skipped when
			// Command is null.
			CT.Command?.ExtAckOrder(elevatorId, openingNo, quantity, false);
		}

		private PickOrder[] GetOrders()
		{
			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Command.GetOrders)}");
			// Returns null when Command is null.
			return CT.Command?.GetOrders();
		}

		private ElevatorInfo[] GetElevatorInfo()
		{
			VendingMachinesEventSource.Log.Info($"{Name}: CT:{nameof(CT.Command.GetElevatorInfo)}");

			return CT.Command.GetElevatorInfo();
		}

		/// <summary>
		/// Prefix for every log line, so entries from several machines can be told apart by Id.
		/// </summary>
		private string Name => $"GalritoCompact ({Id})";
	}
}
