/*
 * Base class for per-entity import and export handlers. Subclasses report a row count and
 * metadata, build data packages from filters, import or preview rows keyed by property path, and
 * write or read the entity's data as JSON for a given version. The base itself holds only the
 * entity's name and type, fixed at construction, and an optional version from which the entity is
 * supplied.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public abstract class EntityConfigurationBase
    {
        protected EntityConfigurationBase(string entityName, string entityType)
        {
            this.EntityName = entityName;
            this.EntityType = entityType;
        }

        public abstract int Count();

        public abstract EntityMetadata GetMetadata();

        public abstract EntityDataPackage GeneratePackage(DataTransferFilterAttribute[] properties);

        public abstract EntityDataPackage GenerateExportPackage(DataTransferFilterAttribute[] properties);

        public abstract EntityImportResult Consume(IDictionary<string, ValueWithMeta>[] data);

        public abstract EntityImportResult Preview(IDictionary<string, ValueWithMeta>[] data);

        public abstract void WriteData(DataTransferFilterAttribute[] properties, Version forVersion, Newtonsoft.Json.JsonWriter writer);
        public abstract void ReadData(Newtonsoft.Json.JsonReader reader, Version forVersion);

        public string EntityName { get; private set; }

        public string EntityType { get; private set; }

        public Version SupplyFromVersion { get; private set; }

        /// <summary>
        /// Returns this so the call can be chained after construction. A second call throws, except
        /// after a call with null, which leaves the version unset.
        /// </summary>
        public EntityConfigurationBase AddedFromVersion(Version version)
        {
            if (this.SupplyFromVersion != null)
            {
                throw new ArgumentException("AddedFromVersion can be used only once.");
            }

            this.SupplyFromVersion = version;

            return this;
        }
    }
}
