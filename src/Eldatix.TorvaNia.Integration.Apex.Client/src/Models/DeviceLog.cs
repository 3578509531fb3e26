/*
 * Flat record for one device log entry. Both timestamps (ActionDTM, CreateDTM) stay as unparsed
 * strings, unlike in Transaction. The counts, failure code, position number and adjusted quantity
 * are nullable, so a field the log lacks stays null rather than zero.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class DeviceLog
    {
        public string ActionDTM { get; set; }
        public string AssetId { get; set; }
        public string AuthSource { get; set; }
        public string CreateDTM { get; set; }
        public int? CurrentCount { get; set; }
        public string Description { get; set; }
        public string DeviceName { get; set; }
        public string DeviceSn { get; set; }
        public int? FailureCode { get; set; }
        public string LogId { get; set; }
        public string LogType { get; set; }
        public string Location { get; set; }
        public int? PositionNum { get; set; }
        public string ProductSku { get; set; }
        public string UserInput { get; set; }
        public string UserName { get; set; }
        public int? InvAdjustedQty { get; set; }
    }
}
