/*
 * Extends ItemActionListPickView with QuantityForTransfer and QuantityAtTransfer.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class TransferListPickView : ItemActionListPickView
    {
        public int QuantityForTransfer { get; set; }
        public int QuantityAtTransfer { get; set; }
    }
}
