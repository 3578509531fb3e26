using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// Base of the synchronized entity configurations. Besides Id and IsDeleted (registered by
    /// EntityConfiguration) every synchronized entity carries its audit fields, its customer, its
    /// database id and its change marks, the same fields the wrapper configurations list one by one.
    /// </summary>
    public class SynchronizationEntityConfiguration<T> : EntityConfiguration<T> where T : EntityBase
    {
        public SynchronizationEntityConfiguration(IDataTransferStorage<T> service, IEntityValidationService<T> validator, string entityName)
            : base(service, validator, entityName, false)
        {
            HasProperty(x => x.CreatedBy);
            HasProperty(x => x.CreatedOn);
            HasProperty(x => x.CustomerId);
            HasProperty(x => x.InternalId);
            HasProperty(x => x.LastModified);
            HasProperty(x => x.ModifiedBy);
            HasProperty(x => x.Version);
        }
    }

    /// <summary>
    /// Base of the ACL configurations: the entry's name, type and rights; each subclass adds the
    /// link to its entity.
    /// </summary>
    public class SynchronizationAclEntityConfiguration<T> : SynchronizationEntityConfiguration<T> where T : Acl
    {
        public SynchronizationAclEntityConfiguration(IDataTransferStorage<T> service, IEntityValidationService<T> validator, string entityName)
            : base(service, validator, entityName)
        {
            HasProperty(x => x.Name);
            HasProperty(x => x.Type);
            HasProperty(x => x.Permissions);
        }
    }

    /// <summary>
    /// Where the previous page of one entity type ended: the (LastModified, InternalId) pair of its
    /// last record. Both are null before the first page.
    /// </summary>
    public class SynchronizationEntityPageContext<TEntity, TContextBuilder>
    {
        public System.DateTimeOffset? LastModified { get; set; }

        public int? LastInternalId { get; set; }
    }
}
