/*
 * Base for a module's import and export context. Derived classes call RegisterEntity to fill a
 * shared list of entity configurations, and every other member walks that list in registration
 * order. A DataTransferFilter is first turned into a map from each configuration to its selected
 * attributes, and that map drives both package preparation and JSON writing. Imported data is
 * matched to configurations by entity name and handed to each configuration's Preview or Consume.
 * The JSON form is an array of one-property objects keyed by entity name; each configuration
 * handles its own value, and version checks decide what is written or read.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// Represents a class supporting basic import and export functionality, 
    /// i. e. import and export entity instances using entity configurations
    /// </summary>
    public abstract class DataTransferContextBase : IDataTransferContext
    {
        #region Fields

        /// <summary>
        /// Copied onto every EntityMetadata by GetMetadata and exposed through ModuleName on each
        /// ModuleImportResult.
        /// </summary>
        protected readonly string _moduleName;

        /// <summary>
        /// Filled only through RegisterEntity, and its order sets the output order below.
        /// Duplicates are not rejected: a repeated EntityName makes ReadDataPackage throw
        /// ArgumentException, and a repeated instance makes the unfiltered FilterEntities path
        /// throw the same.
        /// </summary>
        protected readonly IList<EntityConfigurationBase> _configurations;

        #endregion

        #region Constructor

        protected DataTransferContextBase(string moduleName)
        {
            _moduleName = moduleName;
            _configurations = new List<EntityConfigurationBase>();
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Count() runs here and again for the text, so it is evaluated twice for each entity
            // that has data. Example: Orders with 3 and Users with 0 give [Orders: 3], and all
            // zero or none registered give [].
            var countedEntities = _configurations.Where(x => x.Count() > 0).ToArray();
            if (!countedEntities.Any())
            {
                return "[]";
            }

            return
                string.Join(string.Empty,
                            countedEntities.Select(configuration => string.Format("[{0}: {1}]",
                                                                                  configuration.EntityName,
                                                                                  configuration.Count())));
        }

        /// <summary>
        /// Registers an entity with some configuration
        /// </summary>
        /// 
        /// <param name="configuration">A configuration for the entity</param>
        protected void RegisterEntity(EntityConfigurationBase configuration)
        {
            _configurations.Add(configuration);
        }

        public ModuleDataPackage PrepareImportDataPackage(DataTransferFilter filter)
        {
            // Import preparation calls GeneratePackage on each configuration, while
            // PrepareDataPackage calls GenerateExportPackage.
            return PreparePackage(filter, false);
        }

        public ModuleDataPackage PrepareDataPackage(DataTransferFilter filter)
        {
            return PreparePackage(filter, true);
        }

        private ModuleDataPackage PreparePackage(DataTransferFilter filter, bool isExport)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            // Each configuration the filter selects yields one EntityDataPackage, built from that
            // entity's selected attributes.
            var entityFilterMap = FilterEntities(filter);
            var entityDataPackages = new List<EntityDataPackage>();
            foreach (var entity in entityFilterMap.Keys)
            {
                var entityToFilter = entityFilterMap[entity];
                if (isExport)
                {
                    entityDataPackages.Add(entity.GenerateExportPackage(entityToFilter));
                }
                else
                {
                    entityDataPackages.Add(entity.GeneratePackage(entityToFilter));
                }
            }

            return new ModuleDataPackage(_moduleName, entityDataPackages.ToArray());
        }

        /// <summary>
        /// A filter with null or empty Items selects every registered configuration with an empty
        /// attribute array. Otherwise only configurations whose EntityName appears in Items are
        /// kept, and item names with no configuration are ignored. Example: Items naming Orders,
        /// with Orders and Users registered, yield only Orders mapped to that item's Attributes.
        /// </summary>
        private Dictionary<EntityConfigurationBase, DataTransferFilterAttribute[]> FilterEntities(DataTransferFilter filter)
        {
            if (filter.Items != null && filter.Items.Any())
            {
                var result = new Dictionary<EntityConfigurationBase, DataTransferFilterAttribute[]>();

                var entityNames = filter.Items.Select(i => i.Entity).ToArray();
                foreach (EntityConfigurationBase configuration in _configurations)
                {
                    if (entityNames.Contains(configuration.EntityName))
                    {
                        // Single throws InvalidOperationException if two items name the same
                        // entity. The item's Attributes are passed on as they are, even when null.
                        result[configuration] = filter.Items.Single(i => i.Entity == configuration.EntityName).Attributes;
                    }
                }

                return result;
            }
            return _configurations.ToDictionary(c => c, z => new DataTransferFilterAttribute[] {});
        }

        /// <summary>
        /// Saves data that is defined in a data package to their locations
        /// </summary>
        /// 
        /// <param name="imported">An imported data package</param>
        /// 
        /// <returns>A result of the operation</returns>
        public ModuleImportResult ConsumeData(ImportedEntity[] imported)
        {
            // Runs against every registered configuration; ProcessData can be called directly with
            // a subset.
            return ProcessData(imported, _configurations);
        }

        public ModuleImportResult PreviewData(ImportedEntity[] importedEntities)
        {
            var result = new ModuleImportResult { ModuleName = ModuleName };

            // ToDictionary throws ArgumentException when two imported entities share a name.
            // Entities without a registered configuration are dropped, and results follow
            // configuration order, not input order.
            var map = importedEntities
                        .ToDictionary(r => r.EntityName, v => v.Data);

            foreach (EntityConfigurationBase entity in _configurations)
            {
                if (map.ContainsKey(entity.EntityName))
                {
                    IDictionary<string, ValueWithMeta>[] data = map[entity.EntityName];
                    var entityResult = entity.Preview(data);
                    // The entity name is set on the preview result here, whereas ProcessData adds
                    // the result of Consume without setting it.
                    entityResult.EntityName = entity.EntityName;
                    result.Entities.Add(entityResult);
                }
            }

            return result;
        }
        public ModuleImportResult ProcessData(ImportedEntity[] entities, IEnumerable<EntityConfigurationBase> configurations)
        {
            var result = new ModuleImportResult { ModuleName = ModuleName };

            var map = entities
                        .ToDictionary(r => r.EntityName, v => v.Data);

            foreach (EntityConfigurationBase entity in configurations)
            {
                if (map.ContainsKey(entity.EntityName))
                {
                    IDictionary<string, ValueWithMeta>[] data = map[entity.EntityName];
                    result.Entities.Add(entity.Consume(data));
                }
            }

            return result;
        }

        public ContextMetadata GetMetadata()
        {
            // ToArray builds the metadata before the loop, so the ModuleName set below stays on
            // the returned objects; a lazy Select would create new ones when enumerated again.
            var entities = _configurations.Select(entity => entity.GetMetadata()).ToArray();
            foreach (var entity in entities)
            {
                entity.ModuleName = _moduleName;
            }
            return new ContextMetadata { Entities = entities };
        }

        public void WriteDataPackage(DataTransferFilter filter, Version forVersion,
                                            JsonWriter writer)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            var entityFilterMap = FilterEntities(filter);
            // The output is an array holding one object per written entity, and each object has a
            // single property named after the entity.
            writer.WriteStartArray();
            foreach (var entity in entityFilterMap.Keys)
            {
                // A null forVersion or null SupplyFromVersion compares as 0, so the entity is
                // written. Example: SupplyFromVersion 2.0 with forVersion 1.5 compares below zero,
                // so the entity is left out.
                if (entity.IsSuppliedInVersion(forVersion))
                {
                    var entityToFilter = entityFilterMap[entity];
                    writer.WriteStartObject();
                    writer.WritePropertyName(entity.EntityName);
                    entity.WriteData(entityToFilter, forVersion, writer);
                    writer.WriteEndObject();
                }
            }
            writer.WriteEndArray();

        }

        public void ReadDataPackage(JsonReader reader, Version forVersion)
        {
            // The reader may be positioned before its first token or on the opening array, because
            // unlisted tokens are simply read past.
            ReadEntities(reader, forVersion, _configurations.ToDictionary(x => x.EntityName));
        }

        /// <summary>
        /// Allows one array and at most one open object at a time, and tokens not listed in the
        /// switch are skipped by the Read at the bottom. A nested array or object, or an end with
        /// no matching start, throws InvalidOperationException. Running out of tokens before the
        /// closing array throws Exception.
        /// </summary>
        private void ReadEntities(JsonReader reader, Version forVersion, IDictionary<string, EntityConfigurationBase> configs)
        {
            var arrayStarted = false;
            var objectStarted = false;
            var hasToken = true;
            while (hasToken)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartArray:
                        if (arrayStarted)
                        {
                            throw new InvalidOperationException("Unexpected array start.");
                        }
                        arrayStarted = true;
                        break;
                    case JsonToken.StartObject:
                        if (!arrayStarted || objectStarted)
                        {
                            throw new InvalidOperationException("Unexpected object start.");
                        }
                        objectStarted = true;
                        ReadData(reader, forVersion, configs);
                        // continue skips the Read because ReadData returns on the object's
                        // EndObject, which the next pass handles to clear objectStarted.
                        continue;
                    case JsonToken.EndObject:
                        if (!arrayStarted || !objectStarted)
                        {
                            throw new InvalidOperationException("Unexpected object end.");
                        }
                        objectStarted = false;
                        break;
                    case JsonToken.EndArray:
                        if (!arrayStarted)
                        {
                            throw new InvalidOperationException("Unexpected array end.");
                        }
                        return;
                }
                hasToken = reader.Read();
            }
            throw new Exception("Unexprected end of data.");
        }

        /// <summary>
        /// Entered on an entity object's StartObject. Each property name is held until its array
        /// value arrives. That array goes to the configuration of the same name when it is supplied
        /// in forVersion, and otherwise it is skipped whole. An object may hold several such
        /// properties, and end of input throws InvalidOperationException.
        /// </summary>
        private void ReadData(JsonReader reader, Version forVersion, IDictionary<string, EntityConfigurationBase> configs)
        {
            var objectStarted = false;
            string propertyStarted = null;
            var hasToken = true;
            while (hasToken)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        if (objectStarted)
                        {
                            throw new InvalidOperationException("Unexpected object start.");
                        }
                        objectStarted = true;
                        hasToken = reader.Read();
                        break;
                    case JsonToken.PropertyName:
                        if (!objectStarted)
                        {
                            throw new InvalidOperationException("Unexpected property token.");
                        }
                        propertyStarted = (string)reader.Value;
                        hasToken = reader.Read();
                        break;
                    case JsonToken.StartArray:
                        if (propertyStarted == null)
                        {
                            throw new InvalidOperationException("Unexpected array start.");
                        }
                        if (configs.ContainsKey(propertyStarted) && configs[propertyStarted].IsSuppliedInVersion(forVersion))
                        {
                            configs[propertyStarted].ReadData(reader, forVersion);
                        }
                        else
                        {
                            // Skip leaves the reader on the array's EndArray, which the default
                            // branch then reads past.
                            reader.Skip();
                        }
                        propertyStarted = null;
                        break;
                    case JsonToken.EndObject:
                        if (!objectStarted)
                        {
                            throw new InvalidOperationException("Unexpected object end.");
                        }
                        // Returns without reading past EndObject, so ReadEntities sees it.
                        return;
                    default:
                        hasToken = reader.Read();
                        break;
                }
            }
            throw new InvalidOperationException(string.Format("Unexprected token {0}.", reader.TokenType));
        }

        /// <summary>
        /// Only configurations that also implement IEntityConfiguration and are supplied in
        /// forVersion appear. Every property name is listed without checking the property's own
        /// version. Add throws if two such configurations share an EntityName.
        /// </summary>
        public Dictionary<string, string[]> GetEntityConfigurationsPropertyNames(Version forVersion)
        {
            var result = new Dictionary<string, string[]>();
            foreach (var configuration in _configurations)
            {
                var entityConfiguration = configuration as IEntityConfiguration;
                if (entityConfiguration != null && configuration.IsSuppliedInVersion(forVersion))
                {
                    var properties = new List<string>();
                    foreach (var propertyConfiguration in entityConfiguration.Properties)
                    {
                        properties.Add(propertyConfiguration.Name);
                    }
                    result.Add(configuration.EntityName, properties.ToArray());
                }
            }
            return result;
        }

        #endregion

        #region Properties

        public int TotalCount
        {
            get
            {
                // Counts every configuration again on each read; with none registered the sum is
                // 0. Example: counts of 3 and 0 give 3.
                return _configurations.Select(x => x.Count()).DefaultIfEmpty(0).Sum();
            }
        }

        public string ModuleName
        {
            get { return _moduleName; }
        }
        #endregion
    }
}
