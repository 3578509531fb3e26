/*
 * Pairs a nullable amount with a units string.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class TimePeriodProxy
    {
        public int? Value { get; set; }

        public string Units { get; set; }
    }
}
