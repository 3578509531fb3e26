namespace Eldatix.TorvaNia.Purchase.Contracts.Views
{
    /// <summary>
    /// A serialized item (item and serial number) to look up in active service orders. Equal when both values are equal.
    /// </summary>
    public record InActiveOrderCheckRecord
    {
        public string ItemId { get; set; }

        public string SN { get; set; }
    }
}
