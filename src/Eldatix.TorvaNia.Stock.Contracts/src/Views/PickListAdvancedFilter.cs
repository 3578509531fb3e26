/*
 * Advanced pick list filter by device, user groups and users.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class PickListAdvancedFilter
    {
        public string Device { get; set; }
        public string[] UserGroups { get; set; }
        public string[] Users { get; set; }
    }
}
