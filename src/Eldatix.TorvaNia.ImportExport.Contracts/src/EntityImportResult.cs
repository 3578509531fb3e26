/*
 * Summarizes the import of one entity: validation messages, counts of entries added, updated,
 * skipped and deleted, and the number of properties left unchanged because of non-business errors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    [DataContract]
    public class EntityImportResult
    {
        [DataMember]
        public string[] ValidationMessages { get; set; }
        /// <summary>
        /// Data contract serialization leaves the per-id results out; all other members are
        /// written.
        /// </summary>
        [IgnoreDataMember]
        public IDictionary<string, EntityValidationResult> ValidationEntityIdsWithMessages { get; set; }
        [DataMember]
        public int EntriesAdded { get; set; }
        [DataMember]
        public int EntriesUpdated { get; set; }
        [DataMember]
        public int EntriesSkipped { get; set; }
        [DataMember]
        public int EntriesDeleted { get; set; }
        [DataMember]
        public int PropertiesNotUpdatedDueToNonBusinessErrors { get; set; }
        [DataMember]
        public string EntityName { get; set; }
    }
}
