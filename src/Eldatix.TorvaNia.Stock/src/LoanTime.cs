/*
 * Holds two TimePeriod values as a plain settable pair, with no behaviour.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class LoanTime
    {
        public TimePeriod MaxAllowedTime {get;set;}
        public TimePeriod TimePeriodForTriggeringAutoScrap {get;set;}
    }
}
