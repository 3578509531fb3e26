/*
 * Request to return a quantity from one pick, with a reason.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class PickForReturnView
    {
        public string PickId { get; set; }

        public int Quantity { get; set; }

        public string Reason { get; set; }
    }
}
