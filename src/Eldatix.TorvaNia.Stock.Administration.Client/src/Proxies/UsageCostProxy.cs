namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    /// <summary>
    /// Cost is nullable, so an unset cost stays null rather than 0.
    /// </summary>
    public class UsageCostProxy
    {
        /// <summary>
        /// Defines which structure cost is applied. Ex: Item, Location, Device.
        /// </summary>
        public string Structure { get; set; }

        /// <summary>
        /// The time period
        /// </summary>
        public TimePeriodProxy TimePeriod { get; set; }

        /// <summary>
        /// Cost to be applied to the time period.
        /// </summary>
        public decimal? Cost { get; set; }
    }
}
