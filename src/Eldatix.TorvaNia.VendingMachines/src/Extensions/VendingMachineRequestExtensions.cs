/*
 * Helpers that turn a VendingMachineRequest into PickOperationSettings and into log text.
 */
using Eldatix.TorvaNia.VendingMachines.Extensions;
using System.Linq;

namespace Eldatix.TorvaNia.VendingMachines.Extensions
{
    public static class VendingMachineRequestExtensions
    {
        /// <summary>
        /// DeviceInfo must not be null, because its TransactionId is read. The PickLocations array
        /// and Claims are shared by reference rather than copied, and FlowType is left null.
        /// </summary>
        public static PickOperationSettings GetPickSettings(this VendingMachineRequest message)
        {
            return new PickOperationSettings
            {
                ComPortNumber = message.ComPortNumber,
                DeviceType = message.DeviceType,
                PickLocations = message.PickLocations,
                ColumnId = message.ColumnId,
                MessageContext = message.MessageContext,
                TransactionId = message.DeviceInfo.TransactionId.ToString(),
                Reason = message.Reason,
                CanCancel = message.CanCancel,
                Claims = message.Claims
            };
        }

        public static string ConnectionInfo(this VendingMachineRequest message)
        {
            return $"COM: {message.ComPortNumber}, IPAddress: {message.IPAddress}, SerialNo: {message.SerialNumber}";
        }

        /// <summary>
        /// Picks is empty when PickLocations is null or empty; otherwise it holds one bracketed
        /// entry per location, joined by commas, as in "BoxNo:1, Column:C2, Picks:[Item:...]".
        /// </summary>
        public static string PickInfo(this VendingMachineRequest message)
        {
            string pickItems = string.Empty;
            if (message.PickLocations != null && message.PickLocations.Count() > 0) 
            { 
                pickItems = string.Join(",", message.PickLocations.Select(x => $"[Item:{x.ItemId}:{x.ItemIdentification}, Location:{x.Location}, LocationId:{x.LocationId}, Rule:{x.LocationRule}, Quantity:{x.Quantity}, HwAddress:{x.HardwareAddress}]").ToArray());
            }
            return $"BoxNo:{message.BoxNumber}, Column:{message.ColumnId}, Picks:{pickItems}";
        }
    }
}
