namespace Eldatix.TorvaNia.Purchase.Contracts.Views
{
    /// <summary>
    /// A serialized item found in an active service order: the order, and whether the item was picked for it.
    /// </summary>
    public class InActiveOrderView
    {
        public string ItemId { get; set; }

        public string SN { get; set; }

        public bool IsPicked { get; set; }

        public string ServiceOrderId { get; set; }

        public string ServiceOrderExternalId { get; set; }
    }
}
