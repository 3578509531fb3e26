/*
 * Carries one transfer list line for an item, with an optional serial number and two separate
 * quantity counts.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class TransferListItemProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string TransferListId
        {
            get;
            set;
        }

        public string ItemId
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public int QuantityForTransfer
        {
            get;
            set;
        }

        public int QuantityInTransfer
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable here, so a new line can leave the version unset.
        /// </summary>
        public int? Version { get; set; }
    }
}
