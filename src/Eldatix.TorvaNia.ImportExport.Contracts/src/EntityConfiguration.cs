/*
 * Describes an entity type T as a list of property configurations and uses that list to move
 * entities between an IDataTransferStorage<T> and tabular or JSON import/export data. The
 * constructor registers Id and IsDeleted, and derived configurations add further columns through
 * HasProperty, HasDynamicProperty and HasRequiredNestedProperty. Export builds column descriptors
 * in GeneratePackage and reads rows in GetData, or streams JSON in WriteData. Import turns rows
 * into ImportedInstance objects through EntityConfigurationHelper; PreviewInstances only counts
 * the expected outcomes, while ConsumeInstances validates each row and adds, updates or deletes
 * it. When the instance also implements ILifetimeScopeContextProvider<T>, a scoped service is used
 * for bulk reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.CrossCutting;
using Eldatix.TorvaNia.Security;
using ValueWithMeta = Eldatix.TorvaNia.Domain.Services.Contracts.ValueWithMeta;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public partial class EntityConfiguration<T> : EntityConfigurationBase, IEntityConfiguration 
                                                                   where T: class, IIdentifyableType, IRemovableType
    {
        /// <summary>
        /// Storage used for counts, reads and writes; most access goes through ServiceAction so
        /// derived classes can wrap every storage call.
        /// </summary>
        protected readonly IDataTransferStorage<T> _service;
        /// <summary>
        /// Validation service, reached only through ValidatorAction when rows are consumed.
        /// </summary>
        protected readonly IEntityValidationService<T> _validator;
        /// <summary>
        /// Registered properties in registration order; HasProperty and HasDynamicProperty keep
        /// Name unique within this list.
        /// </summary>
        private readonly IList<PropertyConfiguration<T>> _properties;
        /// <summary>
        /// Property-name prefixes that AddRequiredPrefix marks with "!" in outgoing column names.
        /// </summary>
        private readonly IList<string> _requiredNestedProperties;
        
        /// <summary>
        /// Builds a new array on each read, so callers get a snapshot rather than the live list.
        /// </summary>
        public IReadOnlyCollection<IPropertyConfiguration> Properties => _properties?.Cast<IPropertyConfiguration>().ToArray();

        /// <summary>
        /// Id is always registered, but marked required only when isIdRequired is set; IsDeleted is
        /// always registered as well. The base receives the assembly-qualified name of T as the
        /// entity type.
        /// </summary>
        public EntityConfiguration(IDataTransferStorage<T> service, IEntityValidationService<T> validator, string entityName, bool isIdRequired = false)
            : base(entityName, typeof(T).AssemblyQualifiedName)
        {
            _service = service;
            _validator = validator;
            _properties = new List<PropertyConfiguration<T>>();
            _requiredNestedProperties = new List<string>();
            if (isIdRequired)
            {
                HasProperty(x => x.Id).IsRequired();
            }
            else
            {
                HasProperty(x => x.Id);
            }

            HasProperty(x => x.IsDeleted);
        }
        
        public override int Count()
        {
            return _service.Count();
        }

        /// <summary>
        /// By default this forwards to ServiceAction; it is used only for SetupInstance during
        /// one-by-one import, so a derived class can treat setup separately from writes.
        /// </summary>
        protected virtual void SetupAction(Action<IDataTransferStorage<T>> action)
        {
            ServiceAction(action);
        }

        /// <summary>
        /// Overridable hook through which every non-scoped storage call passes.
        /// </summary>
        protected virtual void ServiceAction(Action<IDataTransferStorage<T>> action)
        {
            action(_service);
        }

        protected virtual void ValidatorAction(Action<IEntityValidationService<T>> action)
        {
            action(_validator);
        }

        /// <summary>
        /// Default returns no currency; GetData calls this only for properties flagged IsCurrency.
        /// </summary>
        protected virtual string GetEntityCurrency(T entity, string metadata)
        {
            return null;
        }
        
        /// <summary>
        /// If a property with the same Name is already registered, the existing configuration is
        /// returned instead of adding a duplicate, so chained calls such as IsRequired() always
        /// change the registered entry.
        /// </summary>
        protected PropertyConfiguration<T> HasProperty(Expression<Func<T, object>> expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException(nameof(expr));
            }
            var property = PropertyConfiguration<T>.FromExpression(expr);
            if (_properties.All(p => p.Name != property.Name))
            {                        
                _properties.Add(property);
                return property;
            }

            return _properties.Where(p => p.Name == property.Name).First();
        }
        
        /// <summary>
        /// Same name-based de-duplication as HasProperty, for properties whose name and type are
        /// given explicitly rather than read from the expression.
        /// </summary>
        protected PropertyConfiguration<T> HasDynamicProperty(Expression<Func<T, object>> expression, string propertyName, Type propertyType, int uniqueId)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            var property = PropertyConfiguration<T>.FromExpressionAsDynamicProperty(expression, propertyName, propertyType, uniqueId);
            if (_properties.All(p => p.Name != property.Name))
            {                        
                _properties.Add(property);
                return property;
            }

            return _properties.Where(p => p.Name == property.Name).First();
        }

        /// <summary>
        /// Does nothing when no registered property has the expression's name.
        /// </summary>
        protected void RemoveProperty(Expression<Func<T, object>> expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException(nameof(expr));
            }
            var property = PropertyConfiguration<T>.FromExpression(expr);
            var existingProperty = _properties.FirstOrDefault(x => property.Name == x.Name);

            if (existingProperty != null)
            {
                _properties.Remove(existingProperty);
            }
        }

        /// <summary>
        /// Duplicate calls add the same prefix again; AddRequiredPrefix then inserts "!" once per
        /// copy.
        /// </summary>
        protected void HasRequiredNestedProperty(Expression<Func<T, object>> expr)
        {
            _requiredNestedProperties.Add(expr.GetPropertyInfo().PropertyName);
        }

        /// <summary>
        /// Builds the column header package first, which throws on a null filter, then fills Data
        /// with one row per entity using the same filtered property list.
        /// </summary>
        public override EntityDataPackage GenerateExportPackage(DataTransferFilterAttribute[] properties)
        {
            var package = GeneratePackage(properties);
            var propertiesToExport = GetFilteredProperties(properties, out _);
            package.Data = GetData(propertiesToExport);
            return package;
        }

        /// <summary>
        /// Column display names come from the matching filter entry when one exists and is
        /// non-null, otherwise from the property configuration. A column is invisible only when the
        /// property is both not exported and marked invisible.
        /// </summary>
        public override EntityDataPackage GeneratePackage(DataTransferFilterAttribute[] propertiesFilter)
        {
            if(propertiesFilter==null)
            {
                throw new ArgumentNullException(nameof(propertiesFilter));
            }
            
            var filteredProperties = GetFilteredProperties(propertiesFilter, out var cache);

            var package = new EntityDataPackage
            {
                EntityName = EntityName,
                EntityType = EntityType
            };
            package.Properties = filteredProperties.Select(p=> new EntityProperty
                {
                    DisplayName = (cache.ContainsKey(p.Name) ? cache[p.Name].DisplayName : p.DisplayName) ?? p.DisplayName,
                    Name = AddRequiredPrefix(p.Name),
                    Type = p.TypeType,
                    DisplayType = TranslateTypesToCustomerReadableForm(p.TypeType),
                    IsMandatory = p.Required,
                    ContainsStream = p.ContainsStreamContent,
                    IsInvisible = !p.ShouldExport && p.IsInvisible,
                    IsHidden = p.IsHidden,
                    StreamPathProperty = p.StreamPathProperty,
                    EntityDataPackage = package
                }).ToArray();

            return package;
        }

        /// <summary>
        /// Filter names may carry the "!" marker, so they are normalized before matching registered
        /// names. ToDictionary throws on duplicate normalized names. An empty filter selects every
        /// registered property and returns the live list itself.
        /// </summary>
        private IList<PropertyConfiguration<T>> GetFilteredProperties(DataTransferFilterAttribute[] propertiesFilter,
                                                                      out Dictionary<string, DataTransferFilterAttribute> propertiesFilterCache)
        {
            var cache = propertiesFilterCache = propertiesFilter.ToDictionary(x => NestedPropertyName(x.Name));
            if (propertiesFilter.Any())
            {
                var filteredByProperties = _properties.Where(p => cache.ContainsKey(p.Name)).ToArray();
                return filteredByProperties;
            }
            else
            {
                return _properties;
            }
        }

        /// <summary>
        /// Produces one read-only dictionary per entity, keyed by the prefixed column name and
        /// holding the value with its required flag, currency and display name.
        /// </summary>
        private IDictionary<string, ValueWithMeta>[] GetData(IList<PropertyConfiguration<T>> filteredProperties)
        {
            var result = new List<IDictionary<string, ValueWithMeta>>();

            void SerivceAction(IEnumerable<T> entries)
            {
                foreach (var entry in entries)
                {
                    var row = new Dictionary<string, ValueWithMeta>();

                    foreach (var p in filteredProperties)
                    {
                        var key = AddRequiredPrefix(p.Name);
                        var value = p.GetValue(entry);
                        var required = p.Required;
                        var valueWithMeta = new ValueWithMeta
                        {
                            Value = value,
                            Required = required,
                            Currency = p.IsCurrency ? GetEntityCurrency(entry, p.CurrencyMetadata) : null,
                            DisplayName = p.DisplayName
                        };
                        row.Add(key, valueWithMeta);
                    }

                    result.Add(new ReadOnlyDictionary<string, ValueWithMeta>(row));
                }
            }
            
            // The as-cast yields null when this class does not implement the provider, and a null
            // scope makes the using block a no-op dispose.
            using (var scope = (this as ILifetimeScopeContextProvider<T>)?.CreateLifeTimeScopeContext())
            {
                if (scope != null)
                {
                    // The scoped path reads through GetMany; the fallback reads through Get and
                    // materializes it inside ServiceAction so any wrapping applies while rows are
                    // built.
                    SerivceAction(scope.Service.GetMany());
                }
                else
                {
                    ServiceAction(s => SerivceAction(s.Get().ToArray()));                    
                }
                
                // Returned inside the using block, so the scope is disposed only after all rows
                // have been collected.
                return result.ToArray();
            }

        }

        /// <summary>
        /// Materializes the incoming rows into typed instances, then validates and writes them.
        /// </summary>
        public override EntityImportResult Consume(IDictionary<string, ValueWithMeta>[] data)
        {
            var importedInstances = MaterializeData(data);
            return ConsumeInstances(importedInstances);
        }

        /// <summary>
        /// Exact match against the ids currently in storage; a derived class can override this to
        /// accept other id forms.
        /// </summary>
        protected virtual bool IsExcelIdValid(string[] knownKeys, string excelId)
        {
            return knownKeys.Contains(excelId);
        }

        /// <summary>
        /// Same materialization as Consume, but only counts outcomes and never writes.
        /// </summary>
        public override EntityImportResult Preview(IDictionary<string, ValueWithMeta>[] data)
        {
            var importedInstances = MaterializeData(data);
            return PreviewInstances(importedInstances);
        }

        /// <summary>
        /// The checks run in a fixed order: critical metadata errors, then missing mandatory
        /// values, then deleting a row without an id, then classification by id. Example with
        /// stored ids {"a","b"}: Id "a" not deleted counts as an update, Id "" counts as an add, Id
        /// "z" gets a NotFound message and is ignored, and a second "z" is ignored with no second
        /// message.
        /// </summary>
        private EntityImportResult PreviewInstances(IEnumerable<ImportedInstance> previewedinstances)
        {
            var importedInstancesArray = previewedinstances as ImportedInstance[] ?? previewedinstances.ToArray();
            var instancesWithMessages = new Dictionary<string, EntityValidationResult>();
            string[] knownKeys = null;
            ServiceAction(s =>
                          {
                              knownKeys = s.GetIds();
                          }
            );

            int addCounter = 0;
            int deleteCounter = 0;
            int updateCounter = 0;
            int ignoredCounter = 0;
            
            foreach (var instance in importedInstancesArray)
            {
                var metadata = instance.Metadata;

                if (metadata != null && metadata.Any(e => e.Value.Error != null))
                {
                    // object has critical error at preview stage, not possible to import it as is
                    ignoredCounter++;
                }
                else if (metadata != null && metadata.Any(e => (e.Value?.Required ?? false) && e.Value?.Value == null))
                {
                    // Tags each missing mandatory field with an error key, keeping any error
                    // already set there.
                    foreach (var mandatoryField in metadata.Where(e=>(e.Value?.Required ?? false) && e.Value?.Value==null))
                    {
                        if (mandatoryField.Value != null && string.IsNullOrEmpty(mandatoryField.Value.Error))
                        {
                            mandatoryField.Value.Error = "MissingMandatoryValue";
                        }
                    }
                    ignoredCounter++;
                }
                else if (IsInvalidDelete(metadata))
                {
                    // IsInvalidDelete returned true only if an IsDeleted entry exists, so First
                    // finds one here.
                    metadata.First(x => x.Key == nameof(IRemovableType.IsDeleted)).Value.Error = "CannotDeleteNewEntity";
                    ignoredCounter++;
                }
                else
                {
                    var entry = (T)instance.Instance;
                    var excelEntryId = entry.Id?.ToString();
                    if (IsExcelIdValid(knownKeys, excelEntryId))
                    {
                        if (entry.IsDeleted)
                        {
                            deleteCounter++;
                        }
                        else
                        {
                            updateCounter++;
                        }
                    }
                    else if (string.IsNullOrWhiteSpace(excelEntryId))
                    {
                        addCounter++;
                    }
                    else if (!instancesWithMessages.ContainsKey(entry.Id))
                    {
                        instancesWithMessages.Add(entry.Id, new EntityValidationResult(new[]{new EntityValidationMessage{MessageKey = "NotFound"}} ));
                        ignoredCounter++;
                    }
                    else
                    {
                        ignoredCounter++;
                    }
                }
            }

            return new EntityImportResult
            {
              ValidationEntityIdsWithMessages = instancesWithMessages,
              EntityName = EntityName,
              EntriesAdded = addCounter,
              EntriesDeleted = deleteCounter,
              EntriesUpdated = updateCounter,
              PropertiesNotUpdatedDueToNonBusinessErrors =  ignoredCounter
            };
            
        }
        
        /// <summary>
        /// Describes every registered property and ignores any filter. Stream columns start
        /// selected, and dynamic-property containers are never reported as invisible.
        /// </summary>
        public override EntityMetadata GetMetadata()
        {
            EntityMetadata metadata = new EntityMetadata
                                {
                                    Name = EntityName,
                                    DisplayName = EntityName,
                                    IsSelected = false
                                };
            metadata.Attributes =
                _properties.Select(p => new AttributeMetadata
                                        {
                                            Name = p.Name, 
                                            DisplayName = p.DisplayName,
                                            IsMandatory = p.Required,
                                            ContainsStream = p.ContainsStreamContent,
                                            IsSelected = p.ContainsStreamContent,
                                            IsInvisible = !p.IsDynamicPropertiesContainer && p.IsInvisible,
                                            IsForExport = p.IsForExport,
                                            StreamPathProperty = p.StreamPathProperty,
                                            IsDynamicPropertiesContainer = p.IsDynamicPropertiesContainer
                                        }).ToArray();
            // Callers learn from this whether a document stream is needed alongside the data.
            metadata.RequiresDocumentsStream = metadata.Attributes.Any(x => x.ContainsStream);
            return metadata;
        }
                
        /// <summary>
        /// Applies the same three checks, in the same order, as PreviewInstances and returns null
        /// when all pass. Only the first metadata error found is reported as the message key.
        /// </summary>
        private static EntityValidationResult ValidateMetadata(IDictionary<string, IValueWithMeta> metadata)
        {
            EntityValidationResult result = null;

            if (metadata != null && metadata.Any(e => e.Value.Error != null))
            {
                result = new EntityValidationResult(new[]
                                                    {
                                                        new EntityValidationMessage
                                                        {
                                                            Status = ValidationStatus.Critical,
                                                            MessageKey = metadata.First(x => x.Value.Error != null).Value.Error
                                                        }
                                                    }
                                                   );
            }
            else if (metadata != null &&
                     metadata.Any(e => (e.Value?.Required ?? false) && e.Value?.Value == null))
            {
                result = new EntityValidationResult(new[]
                                                    {
                                                        new EntityValidationMessage
                                                        {
                                                            Status = ValidationStatus.Critical,
                                                            MessageKey = "MissingMandatoryValue"
                                                        }
                                                    }
                                                   );
            }
            else if (IsInvalidDelete(metadata))
            {
                result = new EntityValidationResult(new[]
                                                    {
                                                        new EntityValidationMessage
                                                        {
                                                            Status = ValidationStatus.Critical,
                                                            MessageKey = "CannotDeleteNewEntity"
                                                        }
                                                    }
                                                   );
            }

            return result;
        }

        /// <summary>
        /// IsDeleted is parsed from its string form, so true, "True" and "true" all count. Example:
        /// {IsDeleted:"true", Id:""} is invalid, {IsDeleted:true, Id:"42"} is not, and rows without
        /// an Id entry are never flagged.
        /// </summary>
        private static bool IsInvalidDelete(IDictionary<string, IValueWithMeta> metadata)
        {
            if (metadata==null)
            {
                return false;
            }
            return metadata.Any(e => e.Key==nameof(IRemovableType.IsDeleted) && (bool.TryParse(e.Value?.Value?.ToString(), out var isDeleted) && isDeleted))
                && metadata.Any(e => e.Key==nameof(IIdentifyableType.Id) && string.IsNullOrWhiteSpace(e.Value?.Value?.ToString()));
        }
        
        /// <summary>
        /// For each row, SetupInstance may replace the materialized instance. Rows that fail
        /// ValidateMetadata are counted and not written. Otherwise an empty Id means add, a
        /// non-deleted row means update and a deleted row means delete, each only when its
        /// validation is not critical. The returned tuple is (messages, added, updated, deleted,
        /// metadata-rejected).
        /// </summary>
        private (Dictionary<string, EntityValidationResult>, int, int, int, int) ConsumeInstancesOneByOne(ImportedInstance[] importedInstancesArray)
        {
            int addCounter = 0;
            int updateCounter = 0;
            int deleteCounter = 0;
            int propertiesNotUpdatedDueToBusinessErrors = 0;
            var result = new Dictionary<string, EntityValidationResult>();
            foreach (var importedInstance in importedInstancesArray)
            {
                var instance = (T) importedInstance.Instance;
                // Exceptions are caught per row so one failing row does not stop the rest of the
                // import.
                try
                {
                    SetupAction(s =>
                                {
                                    instance = s.SetupInstance(importedInstance);
                                }
                    );

                    EntityValidationResult validationResult = ValidateMetadata(importedInstance.Metadata);
                    if (validationResult == null)
                    {
                        if (string.IsNullOrEmpty(instance.Id))
                        {
                            ValidatorAction(v => { validationResult = v.ValidateBeforeAdd(instance); });
                            if (!validationResult.IsCritical)
                            {
                                ServiceAction(s => s.Add(instance));
                                addCounter++;
                            }
                        }
                        else if(!instance.IsDeleted)
                        {
                            ValidatorAction(v => { validationResult = v.ValidateBeforeUpdate(instance.Id, instance); });
                            if (!validationResult.IsCritical)
                            {
                                ServiceAction(s => s.Update(instance, instance.Id));
                                updateCounter++;
                            }
                        }
                        else
                        {
                            ValidatorAction(v => { validationResult = v.ValidateBeforeDelete(instance.Id); });
                            if (!validationResult.IsCritical)
                            {
                                ServiceAction(s => s.Delete(instance));
                                deleteCounter++;
                            }
                        }
                    }
                    else
                    {
                        propertiesNotUpdatedDueToBusinessErrors++;
                    }

                    // Results are keyed by entity id, so a new entity with messages gets a
                    // generated GUID. That GUID is also written back into the row's Id metadata so
                    // the caller can match messages to rows.
                    if (validationResult.Messages?.Length > 0)
                    {
                        importedInstance.Metadata[nameof(IIdentifyableType.Id)].Value = instance.Id = string.IsNullOrEmpty(instance.Id) ? Guid.NewGuid().ToString() : instance.Id;

                        // When two rows share an id, only the first row's result is kept.
                        if (!result.ContainsKey(instance.Id))
                        {
                            result.Add(instance.Id, validationResult);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The row is logged and reported as InvalidRow. It gets an id the same way as
                    // above, so it can still be keyed.
                    ImportExportEventSource.Log.ImportFailedDuringServiceAction(Thread.CurrentPrincipal.GetCustomerId(),string.Empty, ex);
                    importedInstance.Metadata[nameof(IIdentifyableType.Id)].Value = instance.Id = string.IsNullOrEmpty(instance.Id) ? Guid.NewGuid().ToString() : instance.Id;
                    if (!result.ContainsKey(instance.Id))
                    {
                        result.Add(instance.Id, new EntityValidationResult(new[] { new EntityValidationMessage()
                        {
                                MessageKey = "InvalidRow", 
                                Status = ValidationStatus.Critical
                            }
                        }));
                    }
                }
            }

            return (result, addCounter, updateCounter, deleteCounter, propertiesNotUpdatedDueToBusinessErrors);
        }

        /// <summary>
        /// Uses the scoped bulk path when this class provides a lifetime scope, and the one-by-one
        /// path otherwise.
        /// </summary>
        private EntityImportResult ConsumeInstances(IEnumerable<ImportedInstance> importedInstances)
        {
            var importedInstancesArray = importedInstances as ImportedInstance[] ?? importedInstances.ToArray();

            using (var manyService = (this as ILifetimeScopeContextProvider<T>)?.CreateLifeTimeScopeContext())
            {
                var (messages, addCounter, updateCounter, deleteCounter, propertiesNotUpdatedDueToBusinessErrors) = manyService == null
                    ? ConsumeInstancesOneByOne(importedInstancesArray)
                    : ConsumeManyInstances(manyService, importedInstancesArray);

                // Skipped is whatever was neither added, updated nor deleted. Example: 10 rows
                // with 3 added, 4 updated and 1 deleted gives 2 skipped.
                return new EntityImportResult
                {
                    ValidationMessages = messages.Select(x => x.Value.ToString()).ToArray(),
                    ValidationEntityIdsWithMessages = messages,
                    EntriesAdded = addCounter,
                    EntriesUpdated = updateCounter,
                    EntriesDeleted = deleteCounter,
                    EntriesSkipped = importedInstancesArray.Length - addCounter - updateCounter - deleteCounter,
                    PropertiesNotUpdatedDueToNonBusinessErrors = propertiesNotUpdatedDueToBusinessErrors,
                    EntityName = EntityName
                };
            }
        }

        /// <summary>
        /// Writes a JSON array with one object per stored entity. A property is written only when
        /// IsSuppliedInVersion(forVersion) holds, so older versions receive fewer fields. Names
        /// carry the same "!" markers as in tabular export.
        /// </summary>
        public override void WriteData(DataTransferFilterAttribute[] properties, Version forVersion, JsonWriter writer)
        {
            var filteredProperties = GetFilteredProperties(properties, out var cache);
  
            writer.WriteStartArray();

            ServiceAction(s =>
            {
                foreach (var entry in s.Get())
                {
                    writer.WriteStartObject();
                    foreach (var p in filteredProperties)
                    {
                        var value = p.GetValue(entry);

                        if (p.IsSuppliedInVersion(forVersion))
                        {
                            writer.WritePropertyName(AddRequiredPrefix(p.Name));
                            writer.WriteValue(value);
                        }
                    }
                    writer.WriteEndObject();
                }
            });

            writer.WriteEndArray();
        }

        /// <summary>
        /// The import result from ConsumeInstances is not returned to the caller here.
        /// </summary>
        public override void ReadData(JsonReader reader, Version forVersion)
        {
            var helper = new EntityConfigurationHelper(this);
            var instances = helper.ReadInstances(EntityType, reader, forVersion);
            ConsumeInstances(instances);
        }

        /// <summary>
        /// Appends "!" after each registered prefix that the name starts with. Enumerable.Reverse
        /// is used through the IList type, so the stored list is not reordered. Example: with "A"
        /// then "A.B" registered, "A.B.C" becomes "A.B!.C" and then "A!.B!.C".
        /// </summary>
        private string AddRequiredPrefix(string propertyName)
        {
            var res = propertyName;
            foreach (var p in _requiredNestedProperties.Reverse())
            {
                if (res.StartsWith(p))
                {
                    res = res.Remove(0, p.Length);
                    res = p + "!" + res;
                }
            }
            return res;
        }

        /// <summary>
        /// Turns marked names back into registered property names, for example "A!.B!.C" into
        /// "A.B.C".
        /// </summary>
        private string NestedPropertyName(string name)
        {
            return name.Replace("!.", ".");
        }

        /// <summary>
        /// Turns a CLR type into a label shown to users. A generic with one type argument is
        /// labeled by that argument, so int? and List&lt;string&gt; become "NUMBER" and "TEXT".
        /// Other generics fall through to their raw type name.
        /// </summary>
        private string TranslateTypesToCustomerReadableForm(Type systemType)
        {
            if (systemType == null) return null;
            
            if (systemType.IsGenericType)
            {
                if (systemType.GenericTypeArguments?.Length==1)
                {
                    systemType = systemType.GenericTypeArguments[0];
                }
            }

            // Type.Name of byte[] is "Byte[]", so byte arrays skip this branch and are labeled
            // "FILE" below.
            if (systemType.IsArray && systemType.Name!="Byte[]")
            {
                return "[LIST OF VALUES]";
            }
            
            switch (systemType.Name)
            {
                case nameof(Char):
                    return "SINGLE LETTER";
                case nameof(String):
                    return "TEXT";
                case nameof(Boolean):
                    return "TRUE/FALSE";
                case nameof(SByte):
                case nameof(Int16):
                case nameof(Int32):
                case nameof(Int64):
                    return "NUMBER";         
                case nameof(Byte):
                case nameof(UInt16):
                case nameof(UInt32):
                case nameof(UInt64):
                    return "NUMBER [ZERO / POSITIVE]";                
                case nameof(Single):
                case nameof(Double):
                case nameof(Decimal):
                    return "NUMBER WITH DECIMAL SEPARATOR";                
                case nameof(DateTime):
                case nameof(DateTimeOffset):
                    return "DATE AND TIME";
                case nameof(Byte)+"[]":
                    return "FILE";
                default:
                    // Enums are caught here because their Name matches none of the cases above.
                    if (systemType.IsEnum)
                    {
                        return "PREDEFINED VALUE";
                    }
                    return systemType.Name;
            }
        }

        /// <summary>
        /// Conversion from rows to ImportedInstance objects is delegated to
        /// EntityConfigurationHelper; callers turn the result into an array before iterating it.
        /// </summary>
        private IEnumerable<ImportedInstance> MaterializeData(IDictionary<string, ValueWithMeta>[] data)
        {
            var helper = new EntityConfigurationHelper(this);
            return helper.ImportInstances(EntityType, data);
        }
    }
}
