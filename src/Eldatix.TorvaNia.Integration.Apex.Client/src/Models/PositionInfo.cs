/*
 * Extends Locker with the owning module, a status string and an optional quantity. The four
 * constants list the status strings that Status may be compared against.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class PositionInfo : Locker
    {
        public const string NOTTAUGHT = "NOTTAUGHT";
        public const string NOTCALIBRATED = "NOTCALIBRATED";
        public const string CALIBRATED = "CALIBRATED";
        public const string TAUGHT = "TAUGHT";

        public PositionGroup Module { set; get; }
        public string Status { get; set; }
        public int? Quantity {get;set;}

        public override string ToString()
        {
            return $"Position: {Position} in {Module} ({Width}x{Height})";
        }
    }
}
