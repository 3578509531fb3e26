namespace Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies
{
    public class CustomerProxy
    {
    }

    public class SettingsViewProxy
    {
        public string DateTimeFormat { get; set; }

        public string TimeZoneInfo { get; set; }

        public bool TimeZoneDaylightAdjust { get; set; }

        public string CompanyName { get; set; }
    }

    public class ShopFloorPrivilegesProxy
    {
        public bool CanCancelPick { get; set; }

        public bool CanUpdateSfiApplication { get; set; }
    }

    public class DeviceProxy
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class StorageModuleProxy
    {
        public string Id { get; set; }
    }

    public class StockLocationProxy
    {
        public string Id { get; set; }

        public string StorageDeviceId { get; set; }

        public string StorageModuleId { get; set; }
    }

    public class StorageModuleStructureProxy
    {
        public string Id { get; set; }

        public bool IsControlled { get; set; }

        public int LocationsCount { get; set; }

        public StockLocationProxy[] StockLocations { get; set; }
    }

    public class StorageModuleInfoProxy
    {
        public string Address { get; set; }

        public string OpeningAddress { get; set; }

        public string Manufacturer { get; set; }

        public string SerialNumber { get; set; }

        public int? BoxNumber { get; set; }

        public string StorageDeviceId { get; set; }
    }
}
