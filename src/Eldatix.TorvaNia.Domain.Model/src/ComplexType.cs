/*
 * Abstract base for stored types. It carries a database key, a customer number, a deletion flag, a
 * concurrency version and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Domain.Model
{
	public abstract class ComplexType : IDbIdentifyableType, IModifyableType
	{
        #region Properties
        //internal id used only for databse, selection, and ordering
        [ObjectCopierIgnore]
        public int InternalId { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps this value out of data-contract serialization, as it does for the
        /// other fields marked the same way. It is virtual, so subclasses can override it.
        /// </summary>
        [IgnoreDataMember]
        public virtual int? CustomerId { get; set; }

        [IgnoreDataMember]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// ConcurrencyCheck puts this value into optimistic concurrency checks, for frameworks that
        /// honour the annotation.
        /// </summary>
        [ConcurrencyCheck]
        public int? Version { get; set; }

        [IgnoreDataMember]
        public string CreatedBy { get; set; }

        [IgnoreDataMember]
        public DateTimeOffset? CreatedOn { get; set; }

        [IgnoreDataMember]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Marked ObjectCopierIgnore like InternalId. It is not marked IgnoreDataMember, so it
        /// stays in serialized output.
        /// </summary>
        [ObjectCopierIgnore]
        public DateTimeOffset? LastModified { get; set; }

        #endregion Properties
    }
}
