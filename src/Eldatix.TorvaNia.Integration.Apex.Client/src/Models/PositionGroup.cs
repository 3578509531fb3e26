/*
 * Identifies a position group by id, the enclosure it belongs to, and a display name.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class PositionGroup
    {
        public string Id { get; set; }
        public string EnclosureId { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return $"Position group: {Name}";
        }
    }
}
