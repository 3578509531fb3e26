using Eldatix.TorvaNia.VendingMachines.CrossCutting;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
	internal partial class Galrito
	{
		/// <summary>
		/// Queues an order that brings the tray to the opening and returns its id. With
		/// confirmRemainingOrders, orders still open on the elevator are acknowledged first.
		/// The mode comes from the reason unless given.
		/// </summary>
		public int PickTray(string elevatorId, int trayNo, int openingNo, int quantity, string boxName,
			string itemName, string itemDescr, string reason, OrderMode? mode = null, bool confirmRemainingOrders = true)
		{
			Connect();

			if (confirmRemainingOrders)
			{
				ConfirmRemainingOrders(elevatorId, -1);
			}

			var orderId = PlaceOrder(elevatorId, trayNo, openingNo, quantity, boxName, itemName, itemDescr, reason, mode);
			VendingMachinesEventSource.Log.Info($"{Name}: tray {trayNo} requested at opening {openingNo} (order: {orderId})");
			return orderId;
		}
	}
}
