/*
 * Groups the stock administration settings: item and device defaults plus item, stock and cloud
 * device settings.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class StockAdministrationSettingGroup
    {
        /// <summary>
        /// Defaults to the class name, so every new instance starts with the same fixed key.
        /// </summary>
        public string Id { get; set; } = nameof(StockAdministrationSettingGroup);

        public ItemDefaultValues ItemDefaultValues { get; set; }

        public DeviceDefaultValues DeviceDefaultValues { get; set; }

        public ItemSettings ItemSettings { get; set; }

        public StockSettings StockSettings { get; set; }

        public CloudDeviceSettings CloudDeviceSettings { get; set; }
    }
}
