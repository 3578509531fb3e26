/*
 * Carries a support request: the problem text, a contact address, whether to attach a screenshot
 * and logs, and the brand, customer, user and device it comes from.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class SupportContact
    {
        public string ProblemDesc { get; set; }
        public string EmailContact { get; set; }
        public bool AttachScreenshot { get; set; }
        public bool AttachLogs { get; set; }
        public string Brand { get; set; }
        public int? CustomerId { get; set; }
        public string ShortName { get; set; }
        public string User { get; set; }
        public string DeviceId { get; set; }
    }
}
