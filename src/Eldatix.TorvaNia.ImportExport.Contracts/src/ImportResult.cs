/*
 * Per-module import results.
 */
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    [DataContract]
    public class ImportResult
    {
        [DataMember]
        public ModuleImportResult[] Results { get; set; }
        /// <summary>
        /// Not a data member, so data contract serialization leaves it out.
        /// </summary>
        public string PreviewId { get; set; }
    }
}
