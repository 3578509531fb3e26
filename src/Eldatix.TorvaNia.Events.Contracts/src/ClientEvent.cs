/*
 * Event record with a numeric Id, a type name and a raw byte payload.
 */
namespace Eldatix.TorvaNia.Events.Contracts
{
    public class ClientEvent
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public byte[] Data { get; set; }
    }
}
