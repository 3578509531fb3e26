/*
 * Associates a code with a locker position and an order, together with a priority value; ToString
 * prints all four fields.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class LockerCode
    {
        public string OrderId { get; set; }
        public int Position { get; set; }
        public string Code { get; set; }
        public int Priority { get; set; }

        public override string ToString()
        {
            return $"LockerCode: {Position}/{Code} ({OrderId}, {Priority})";
        }
    }
}
