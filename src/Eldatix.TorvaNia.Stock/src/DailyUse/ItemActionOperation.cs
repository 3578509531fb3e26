/*
 * Abstract base for operations tied to an item action list, adding order code, line reference,
 * action type, list id, reference and vendor to the shared operation fields.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public abstract class ItemActionOperation : DailyUseOperationEntity {
        public string OrderCode { get; set; }
        public string LineReference { get; set; }
        public ItemActionType? ItemActionType { get; set; }
        public string Type { get; set; }
        public string ItemActionListId { get; set; }
        public string Reference { get; set; }
        public string VendorId { get; set; }
    }
}
