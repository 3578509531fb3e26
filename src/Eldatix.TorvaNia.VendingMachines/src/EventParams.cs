/*
 * Optional values for FireEvent. A null ComPortNumber or Quantity leaves 0 in the MachineEvent,
 * and FireCustomEvent overwrites EventContext.
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    public class EventParams
    {
        public string ItemId { get; set; }
        /// <summary>
        /// FireEvent does not copy this into MachineEvent.
        /// </summary>
        public string ItemIdentification { get; set; }
        public string Location { get; set; }
        public string LocationId { get; set; }
        public string LocationRule { get; set; }
        public string HardwareAddress { get; set; }
        public short? ComPortNumber { get; set; }
        public int? Quantity { get; set; }
        public int? RealQuantity { get; set; }
        public string LocationCode { get; set; }
        public string TransactionId { get; set; }
        public string EventContext { get; set; }
    }
}
