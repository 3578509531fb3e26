/*
 * Sets up import and export of TranslationWrapper objects on the plain EntityConfiguration base,
 * with the name passed as a literal string. The selectors reach through the wrapper into two
 * levels of objects.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public class TranslationWrapperEntityConfiguration : EntityConfiguration<TranslationWrapper>
    {
        public TranslationWrapperEntityConfiguration(IDataTransferStorage<TranslationWrapper> service, IEntityValidationService<TranslationWrapper> validator)
            : base(service, validator, "TranslationEntryEntityWraper", false)
        {
            // The first four selectors read fields of the wrapper entity Item. The rest read the
            // inner TranslationEntity, so Id, LastModified, Version and InternalId come from the
            // stored entry and not from the wrapper's own IEntity members.
            this.HasProperty(x => x.Item.CreatedBy);
            this.HasProperty(x => x.Item.CreatedOn);
            this.HasProperty(x => x.Item.CustomerId);
            this.HasProperty(x => x.Item.ModifiedBy);
            this.HasProperty(x => x.Item.TranslationEntity.Id);
            this.HasProperty(x => x.Item.TranslationEntity.LastModified);
            this.HasProperty(x => x.Item.TranslationEntity.Version);
            this.HasProperty(x => x.Item.TranslationEntity.InternalId);
            this.HasProperty(x => x.Item.TranslationEntity.CultureCode);
            this.HasProperty(x => x.Item.TranslationEntity.Translation);
        }
    }
}
