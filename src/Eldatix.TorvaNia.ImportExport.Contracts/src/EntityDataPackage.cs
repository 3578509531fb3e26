/*
 * Carries one entity's rows for transfer: name and type, column descriptions, and each row as a
 * dictionary from property path to value with metadata. It also holds validation messages, both
 * overall and per entity id, and a flag to hide rows that passed validation.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services.Contracts;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class EntityDataPackage
    {
        public string EntityName { get; set; }
        public string EntityType { get; set; }
        public EntityProperty[] Properties { get; set; }
        public IDictionary<string, ValueWithMeta>[] Data { get; set; }
        public string[] ValidationMessages { get; set; }
        public IDictionary<string, EntityValidationResult> ValidationEntityIdsWithMessages { get; set; }
        public bool HideValidRows { get; set; }

    }
}
