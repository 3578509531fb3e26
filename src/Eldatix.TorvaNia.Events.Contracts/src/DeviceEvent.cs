/*
 * Abstract event base that adds the acting user, the device and a transaction id to Event.
 */
namespace Eldatix.TorvaNia.Events.Contracts
{
    public abstract class DeviceEvent : Event
    {
        public string Username { get; set; }
        public string UserGroupName { get; set; }
        public string UserFullName { get; set; }

        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string TransactionId { get; set; }
    }
}
