/*
 * Abstract base for location-shaped views, holding the location, storage device and module names,
 * position and size, an open-device flag, a long Capabilities value and the device manufacturer.
 * ItemLocationView derives from it and falls back to LocationId for its Id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public abstract class LocationView
    {
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string StorageDeviceId { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleName { get; set; }
        public Dimension LocationPosition { get; set; }
        public Dimension LocationDimension { get; set; }
        public bool IsOpenStorageDevice { get; set; }
        public long Capabilities { get; set; }
        public string StorageDeviceManufacturer { get; set; }
    }
}
