/*
 * Identifies customer, device and storage device; GetPickSettings turns its TransactionId into a
 * string.
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    [System.Serializable]
    public class DeviceInfo
    {
        public int CustomerId { get; set; }
        public string DeviceId { get; set; }
        public string StorageDeviceId { get; set; }
        public long TransactionId { get; set; }
    }
}
