/*
 * Describes one device, with its serial number, display name, type string and site, and lists the
 * position groups it holds.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class DeviceInfo
    {
        /// <summary>
        /// Constant string kept for comparing against the Type property.
        /// </summary>
        public const string MegastoreType = "MEGASTORE";

        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string SiteId { get; set; }
        public string SiteName { get; set; }
        public IReadOnlyCollection<PositionGroup> PositionGroups { get; set; }

        public override string ToString()
        {
            return $"Device: {Name} on {SiteName}";
        }
    }
}
