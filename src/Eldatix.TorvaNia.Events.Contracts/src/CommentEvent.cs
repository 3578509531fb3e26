/*
 * Device event carrying a comment in addition to the user and device fields.
 */
namespace Eldatix.TorvaNia.Events.Contracts
{
    public class CommentEvent : DeviceEvent
    {
        public string Comment { get; set; }
    }
}
