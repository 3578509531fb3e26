/*
 * Query parameters for item device assignments: a device id, an item id and an optional
 * translations flag.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.QueryParams
{
    public sealed class ItemDeviceAssignmentQueryParams
    {
        public string DeviceId { get; set; }
        public string ItemId { get; set; }
        public bool? IncludeTranslations { get; set; }
    }
}
