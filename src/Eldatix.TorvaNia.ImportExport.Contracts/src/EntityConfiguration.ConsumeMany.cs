using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.CrossCutting;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public partial class EntityConfiguration<T>
    {
        /// <summary>
        /// The bulk form of ConsumeInstancesOneByOne: rows that pass the metadata check are set up
        /// together, split into adds (blank Id), updates and deletes, validated per group when the
        /// context has a validation service, and written per group. Counters and messages follow
        /// the one-by-one rules.
        /// </summary>
        private (Dictionary<string, EntityValidationResult>, int, int, int, int) ConsumeManyInstances(ILifetimeScopeContext<T> context, ImportedInstance[] importedInstancesArray)
        {
            int addCounter = 0;
            int updateCounter = 0;
            int deleteCounter = 0;
            int propertiesNotUpdatedDueToBusinessErrors = 0;
            var result = new Dictionary<string, EntityValidationResult>();

            var validInstances = new List<IImportedInstance>();
            foreach (var importedInstance in importedInstancesArray)
            {
                var validationResult = ValidateMetadata(importedInstance.Metadata);
                if (validationResult == null)
                {
                    validInstances.Add(importedInstance);
                }
                else
                {
                    propertiesNotUpdatedDueToBusinessErrors++;
                    AddMessages(result, importedInstance, (T)importedInstance.Instance, validationResult);
                }
            }

            try
            {
                var instances = context.Service.SetupManyInstances(validInstances);

                var toAdd = instances.Where(x => string.IsNullOrEmpty(x.Value.Id)).ToArray();
                var toUpdate = instances.Where(x => !string.IsNullOrEmpty(x.Value.Id) && !x.Value.IsDeleted).ToArray();
                var toDelete = instances.Where(x => !string.IsNullOrEmpty(x.Value.Id) && x.Value.IsDeleted).ToArray();

                var added = ValidateMany(result, toAdd, context.ValidationService == null ? null : (Func<IReadOnlyCollection<T>, IDictionary<T, EntityValidationResult>>)context.ValidationService.ValidateBeforeAddMany);
                var updated = ValidateMany(result, toUpdate, context.ValidationService == null ? null : (Func<IReadOnlyCollection<T>, IDictionary<T, EntityValidationResult>>)context.ValidationService.ValidateBeforeUpdateMany);
                var deleted = ValidateMany(result, toDelete, context.ValidationService == null ? null : (Func<IReadOnlyCollection<T>, IDictionary<T, EntityValidationResult>>)context.ValidationService.ValidateBeforeDeleteMany);

                if (added.Count > 0)
                {
                    context.Service.AddMany(added);
                    addCounter = added.Count;
                }

                if (updated.Count > 0)
                {
                    context.Service.UpdateMany(updated);
                    updateCounter = updated.Count;
                }

                if (deleted.Count > 0)
                {
                    context.Service.DeleteMany(deleted);
                    deleteCounter = deleted.Count;
                }
            }
            catch (Exception ex)
            {
                ImportExportEventSource.Log.ImportFailedDuringServiceAction(Thread.CurrentPrincipal.GetCustomerId(), string.Empty, ex);
                foreach (var importedInstance in validInstances)
                {
                    AddMessages(result, importedInstance, (T)importedInstance.Instance, new EntityValidationResult(new[] { new EntityValidationMessage
                    {
                        MessageKey = "InvalidRow",
                        Status = ValidationStatus.Critical
                    } }));
                }

                addCounter = updateCounter = deleteCounter = 0;
            }

            return (result, addCounter, updateCounter, deleteCounter, propertiesNotUpdatedDueToBusinessErrors);
        }

        /// <summary>
        /// Keeps the entities whose result is not critical; every result with messages is recorded.
        /// </summary>
        private static IReadOnlyCollection<T> ValidateMany(Dictionary<string, EntityValidationResult> result, KeyValuePair<IImportedInstance, T>[] instances,
            Func<IReadOnlyCollection<T>, IDictionary<T, EntityValidationResult>> validate)
        {
            var entities = instances.Select(x => x.Value).ToArray();
            if (validate == null || entities.Length == 0)
            {
                return entities;
            }

            var validationResults = validate(entities) ?? new Dictionary<T, EntityValidationResult>();
            var valid = new List<T>();
            foreach (var instance in instances)
            {
                if (!validationResults.TryGetValue(instance.Value, out var validationResult) || validationResult == null)
                {
                    valid.Add(instance.Value);
                    continue;
                }

                if (!validationResult.IsCritical)
                {
                    valid.Add(instance.Value);
                }

                AddMessages(result, instance.Key, instance.Value, validationResult);
            }

            return valid;
        }

        /// <summary>
        /// As in ConsumeInstancesOneByOne: a row without an Id gets a new Guid, written back into
        /// its metadata, and only the first result per Id is kept.
        /// </summary>
        private static void AddMessages(Dictionary<string, EntityValidationResult> result, IImportedInstance importedInstance, T instance, EntityValidationResult validationResult)
        {
            if (!(validationResult.Messages?.Length > 0))
            {
                return;
            }

            importedInstance.Metadata[nameof(IIdentifyableType.Id)].Value = instance.Id = string.IsNullOrEmpty(instance.Id) ? Guid.NewGuid().ToString() : instance.Id;
            if (!result.ContainsKey(instance.Id))
            {
                result.Add(instance.Id, validationResult);
            }
        }
    }
}
