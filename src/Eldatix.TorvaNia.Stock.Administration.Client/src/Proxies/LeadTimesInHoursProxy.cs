/*
 * Holds nullable lead times in whole hours, one for the item and one for service.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class LeadTimesInHoursProxy
    {
        public int? LeadTimeInHours { get; set; }

        public int? ServiceLeadTimeInHours { get; set; }
    }
}
