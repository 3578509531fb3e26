/*
 * A single stored setting: its raw string value, a data type name and allowed values, linked to
 * its owning group by reference, string Id and internal integer id.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Settings
{
    using Contracts;

    public class SettingValue : Entity
    {
        public SettingGroup Group { get; set; }

        public string SettingGroupId { get; set; }

        public int SettingGroupInternalId { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }

        public string AllowedValues { get; set; }
    }
}
