/*
 * Names the store an email task is for and which retry attempt it is.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse
{
    public class SendEmailTaskParameter
    {
        public string StoreId { get; set; }
        public int RetryNo { get; set; }
    }
}
