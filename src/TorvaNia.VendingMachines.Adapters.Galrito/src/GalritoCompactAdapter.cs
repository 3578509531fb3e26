using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Url;
using Eldatix.TorvaNia.VendingMachines;
using Eldatix.TorvaNia.VendingMachines.Contracts;
using Eldatix.TorvaNia.VendingMachines.CrossCutting;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
	/// <summary>
	/// Galrito Compact lift over CompactTalk. A pick brings the location's tray (storage module id)
	/// to the opening, reports it fetched, then waits for the operator's confirm or a cancel; the
	/// box name is the location.
	/// </summary>
	public class GalritoCompactAdapter : AdapterBase, IGalritoAdapter
	{
		private const int OpeningNo = 1;
		private const int TrayReadyTimeoutSeconds = 120;

		private readonly Galrito _galrito = new Galrito();
		private CancellationTokenSource _cts;
		private string _elevatorId;

		protected override bool OnInitialize(InitializeSettings settings)
		{
			base.OnInitialize(settings);

			if (string.IsNullOrWhiteSpace(settings.IPAddress) || !NetHelper.IsIPAddressValid(settings.IPAddress))
			{
				ErrorDescription = $"{GetName()}: invalid IP address '{settings.IPAddress}'";
				VendingMachinesEventSource.Log.Failure(ErrorDescription);
				return false;
			}

			_galrito.IPAddress = NetHelper.GetIPAddress(settings.IPAddress);
			_galrito.PortNo = NetHelper.GetPortNo(settings.IPAddress) ?? 0;
			_galrito.Id = settings.StorageDeviceId;
			_elevatorId = string.IsNullOrWhiteSpace(settings.SerialNo) ? settings.BoxNumber.ToString() : settings.SerialNo;
			_galrito.UpdateTrays(_elevatorId, settings.StorageModules);
			VendingMachinesEventSource.Log.Info($"{GetName()} is initialized with '{_galrito.IPAddress}:{_galrito.PortNo}', elevator '{_elevatorId}'");
			return true;
		}

		public override bool PickMany(PickOperationSettings operationSettings)
		{
			ValidatePickLocations(operationSettings, true, false, GetName());
			var location = operationSettings.PickLocations.First();
			var eventParams = new EventParams
			{
				Location = location.Location, LocationId = location.LocationId, ItemId = location.ItemId,
				HardwareAddress = location.HardwareAddress, Quantity = location.Quantity, TransactionId = operationSettings.TransactionId,
			};

			if (!_galrito.CheckMachineState(_elevatorId))
			{
				ErrorToken = "MachineNotReady";
				FireEvent(EventType.OperationFailedDeviceState, eventParams);
				return false;
			}

			var trayNo = int.Parse(location.HardwareAddress);
			var quantity = operationSettings.PickLocations.Sum(x => x.Quantity);
			_cts?.Cancel();
			var cts = _cts = new CancellationTokenSource();
			var orderId = _galrito.PickTray(_elevatorId, trayNo, OpeningNo, quantity, location.Location, location.ItemId,
				location.ItemIdentification, operationSettings.Reason);
			FireEvent(EventType.FETCHING, eventParams);

			Task.Run(() => WaitForOperator(orderId, eventParams, cts));
			return true;
		}

		private void WaitForOperator(int orderId, EventParams eventParams, CancellationTokenSource cts)
		{
			var end = DateTime.UtcNow.AddSeconds(TrayReadyTimeoutSeconds);
			while (!_galrito.IsTrayReady(orderId))
			{
				if (cts.IsCancellationRequested || DateTime.UtcNow > end)
				{
					FireEvent(cts.IsCancellationRequested ? EventType.Cancelled : EventType.OperationFailedDeviceState, eventParams);
					return;
				}
				Thread.Sleep(200);
			}

			FireEvent(EventType.MODULE_FETCHED, eventParams);
			var result = _galrito.WaitForConfirmCancel(orderId, cts);
			FireEvent(result == ConfirmResult.Confirmed ? EventType.PickManyFinished : EventType.Cancelled, eventParams);
		}

		public override bool PerformOperation(OperationType operationType, PickOperationSettings operationSettings)
		{
			switch (operationType)
			{
				case OperationType.ActionDone:
					_galrito.ConfirmAction();
					return true;
				case OperationType.CancelPickMany:
					_cts?.Cancel();
					_galrito.CleanOpening(_elevatorId);
					return true;
				case OperationType.Finish:
					_galrito.CleanOpening(_elevatorId);
					return true;
				default:
					ErrorDescription = $"{GetName()}: operation {operationType} is not supported";
					return false;
			}
		}

		public void UpdateConfiguration(string elevatroId, StorageModuleInfo[] storageModules)
		{
			_galrito.UpdateTrays(elevatroId, storageModules);
		}

		public override void Dispose()
		{
			_cts?.Cancel();
			_galrito.Dispose();
			base.Dispose();
		}
	}
}
