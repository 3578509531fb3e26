/*
 * Filters a location report by arrays of item ids, item names, device names and stock names.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Reports
{
    public sealed class ReportingLocationsFilter
    {
        public string[] ItemIds { get; set; }

        public string[] ItemNames { get; set; }

        public string[] DeviceNames { get; set; }

        public string[] StockNames { get; set; }
    }
}
