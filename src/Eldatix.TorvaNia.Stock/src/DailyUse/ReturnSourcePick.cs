/*
 * One pick being returned, with a quantity, an optional serial number and a reason text.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public sealed class ReturnSourcePick
    {
        public string PickId { get; set; }
        public int Quantity { get; set; }
        public string SerialNumber { get; set; }
        public string Reason { get; set; }
    }
}
