/*
 * Holds a duration as separate nullable week, day and hour counts.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class TimeSpecificationProxy
    {
        public int? Weeks { get; set; }

        public int? Days { get; set; }

        public int? Hours { get; set; }
    }
}
