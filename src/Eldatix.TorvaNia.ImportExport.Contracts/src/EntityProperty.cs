/*
 * Describes one column of an entity data package: its names, display type, runtime type, mandatory
 * and visibility flags, stream details, and an optional nested package.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class EntityProperty
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string DisplayType { get; set; }

        public bool IsMandatory { get; set; }

        public Type Type { get; set; }

        public bool ContainsStream { get; set; }

        public bool IsInvisible { get; set; }

        public bool IsHidden { get; set; }

        public string StreamPathProperty { get; set; }

        public EntityDataPackage EntityDataPackage { get; set; }
    }
}
