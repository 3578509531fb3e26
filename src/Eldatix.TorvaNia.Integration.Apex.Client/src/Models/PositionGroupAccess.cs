/*
 * Links one allocation instance, given by id and name, to the position groups it can access; Id
 * identifies the access record itself.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class PositionGroupAccess
    {
        public string Id { get; set; }
        public string AllocationInstanceId { get; set; }
        public string AllocationInstanceName { get; set; }
        public IReadOnlyCollection<PositionGroup> PositionGroups { get; set; }

        public override string ToString()
        {
            return $"Position group: {Id} access to: {AllocationInstanceName}";
        }
    }
}
