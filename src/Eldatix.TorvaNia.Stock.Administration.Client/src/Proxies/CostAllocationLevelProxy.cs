/*
 * Holds a level's id, level id, value type as a string, a required flag and SetExternalId, with no
 * checks on any of them.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System;

    public class CostAllocationLevelProxy
    {
        public string Id { get; set; }

        public string LevelId { get; set; }

        public string ValueType { get; set; }

        public bool IsRequired { get; set; }

        public string SetExternalId { get; set; }
    }
}
