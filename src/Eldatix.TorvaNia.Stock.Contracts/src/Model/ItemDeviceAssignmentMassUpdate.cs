/*
 * Fields of one item-to-device assignment in a mass update; the nullable quantity, order point and
 * consignment fields let a value be left out rather than read as zero or false.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Model
{
    public class ItemDeviceAssignmentMassUpdate
    {
        public string Id { get; set; }
        public int? MinQuantity { get; set; }
        public int? MaxQuantity { get; set; }
        public int? OrderPoint { get; set; }
        public bool? IsConsignment { get; set; }
        public string ServiceAddonInformation { get; set; }
        public string ItemId { get; set; }
        public string DeviceId { get; set; }
    }
}
