/*
 * Sets up the image part of synchronization. An ImagesDataTransferContext registers one entity
 * configuration for each storage it is given, for thumbnails and item images, and each
 * configuration lists the properties that are transferred. The nested builders hold the two
 * collections for one batch and report whether the batch is empty and how many records it carries.
 * CustomerSettingsViewWrapper, with its configuration and storage, fits CustomerSettingsView into
 * the same transfer machinery. The wrapper forwards identity and audit members to the wrapped view
 * and carries its binary content as Base64 text, while the storage adapter passes reads and writes
 * on to an inner CustomerSettingsView storage.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public class ImagesDataTransferContext : DataTransferContextBase
    {
        public static readonly Version DynamicSynchronizationFromVersion = new Version(1, 60, 0, 0);

        /// <summary>
        /// Holds one batch of thumbnails and item images. Either collection may be null, and both
        /// derived members treat null the same as empty.
        /// </summary>
        public abstract class ContextBuilder
        {
            public IReadOnlyCollection<EntityThumbnail> EntityThumbnails { get; set; }

            public IReadOnlyCollection<ItemImage> ItemImages { get; set; }

            /// <summary>
            /// True only when neither collection has an element. For example, null thumbnails with
            /// an empty image list gives true, while a single thumbnail gives false.
            /// </summary>
            public virtual bool IsEmpty => !(EntityThumbnails?.Any() ?? false) && !(ItemImages?.Any() ?? false);

            /// <summary>
            /// Null counts as zero, so 3 thumbnails with null images gives 3 + 0 = 3.
            /// </summary>
            public virtual int TotalCount => (EntityThumbnails?.Count ?? 0) + (ItemImages?.Count ?? 0);
        }

        /// <summary>
        /// Adds nothing, so both collections stay null until they are assigned, and a fresh
        /// instance reports IsEmpty true and TotalCount 0.
        /// </summary>
        public sealed class ReadOnlyContextBuilder : ContextBuilder { }

        public sealed class WriteContextBuilder : ContextBuilder
        {
            /// <summary>
            /// Starts both collections as empty List instances instead of null, so a fresh builder
            /// is empty with TotalCount 0 and can be enumerated without null checks.
            /// </summary>
            public WriteContextBuilder()
            {
                EntityThumbnails = new List<EntityThumbnail>();
                ItemImages = new List<ItemImage>();
            }
        }

        /// <summary>
        /// Fits a CustomerSettingsView to IEntity. Every member below reads and writes the wrapped
        /// view, so the wrapper keeps no state of its own apart from that reference.
        /// </summary>
        public class CustomerSettingsViewWrapper : IEntity
        {
            public CustomerSettingsView CustomerSettingsView { get; private set; }

            public CustomerSettingsViewWrapper()
            {
            }

            public CustomerSettingsViewWrapper(CustomerSettingsView customerSettingsView)
            {
                CustomerSettingsView = customerSettingsView;
            }

            public string ContentAsString
            {
                // Exposes the binary Content as Base64 text and converts back on write, and null
                // passes through both ways. For example, bytes 1, 2, 3 become "AQID". Writing a
                // string that is not valid Base64 makes Convert.FromBase64String throw
                // FormatException.
                get => CustomerSettingsView.Content != null ? Convert.ToBase64String(CustomerSettingsView.Content) : null;
                set => CustomerSettingsView.Content = value != null ? Convert.FromBase64String(value) : null;
            }

            public string Id
            {
                // The cast binds to EntityBase's Id, so a member of the same name declared on
                // CustomerSettingsView itself would be bypassed.
                get => ((EntityBase) CustomerSettingsView).Id;
                set => ((EntityBase) CustomerSettingsView).Id = value;
            }

            public bool IsDeleted
            {
                // These members go through ComplexType in the same way and reach that base type's
                // IsDeleted, Version, CustomerId, LastModified and InternalId.
                get => ((ComplexType) CustomerSettingsView).IsDeleted;
                set => ((ComplexType) CustomerSettingsView).IsDeleted = value;
            }

            public int? Version
            {
                get => ((ComplexType) CustomerSettingsView).Version;
                set => ((ComplexType) CustomerSettingsView).Version = value;
            }

            public int? CustomerId
            {
                get => ((ComplexType) CustomerSettingsView).CustomerId;
                set => ((ComplexType) CustomerSettingsView).CustomerId = value;
            }

            public DateTimeOffset? LastModified
            {
                get => ((ComplexType) CustomerSettingsView).LastModified;
                set => ((ComplexType) CustomerSettingsView).LastModified = value;
            }

            public int InternalId
            {
                get => ((ComplexType) CustomerSettingsView).InternalId;
                set => ((ComplexType) CustomerSettingsView).InternalId = value;
            }
        }

        /// <summary>
        /// Lists the transferred properties as paths into the wrapped view. Content is the
        /// exception: it goes through ContentAsString, so the binary data travels as Base64 text.
        /// </summary>
        public class CustomerSettingsViewWrapperEntityConfiguration : EntityConfiguration<CustomerSettingsViewWrapper>
        {
            public CustomerSettingsViewWrapperEntityConfiguration(IDataTransferStorage<CustomerSettingsViewWrapper> service, IEntityValidationService<CustomerSettingsViewWrapper> validator)
                : base(service, validator, "CustomerSettingsViewWrapper", false)
            {
                HasProperty(x => x.CustomerSettingsView.CreatedBy);
                HasProperty(x => x.CustomerSettingsView.CreatedOn);
                HasProperty(x => x.CustomerSettingsView.CustomerId);
                HasProperty(x => x.CustomerSettingsView.InternalId);
                HasProperty(x => x.CustomerSettingsView.LastModified);
                HasProperty(x => x.CustomerSettingsView.ModifiedBy);
                HasProperty(x => x.CustomerSettingsView.Version);
                HasProperty(x => x.CustomerSettingsView.BrandId);
                HasProperty(x => x.CustomerSettingsView.CustomerShortName);
                HasProperty(x => x.CustomerSettingsView.MimeType);
                HasProperty(x => x.ContentAsString);
                HasProperty(x => x.CustomerSettingsView.IsTrial);
                HasProperty(x => x.CustomerSettingsView.TrialExpiration);
                HasProperty(x => x.CustomerSettingsView.MessageToCustomer);
                HasProperty(x => x.CustomerSettingsView.CloudBaseUrl);
                HasProperty(x => x.CustomerSettingsView.ApexClientId);
                HasProperty(x => x.CustomerSettingsView.ApexSecret);
                HasProperty(x => x.CustomerSettingsView.State);
                // LegalDocumentsAccepted is the only property in this list tagged with
                // AddedFromVersion, set to 1.57.0.0.
                HasProperty(x => x.CustomerSettingsView.LegalDocumentsAccepted).AddedFromVersion(new Version(1, 57, 0, 0));
            }
        }

        /// <summary>
        /// Lets the transfer code work with wrappers while the inner storage holds plain
        /// CustomerSettingsView objects. Writes unwrap the view before passing it on, and reads
        /// wrap each stored view.
        /// </summary>
        public class CustomerSettingsViewWrapperDataTransferStorage : IDataTransferStorage<CustomerSettingsViewWrapper>
        {
            public CustomerSettingsViewWrapperDataTransferStorage(IDataTransferStorage<CustomerSettingsView> storage)
            {
                Storage = storage;
            }

            public IDataTransferStorage<CustomerSettingsView> Storage { get; private set; }

            public IQueryable<CustomerSettingsViewWrapper> Get()
            {
                // Builds a new wrapper around each view on every call. The wrapper keeps the view
                // object it was given, not a copy of it.
                return Storage.Get().Select(entity => new CustomerSettingsViewWrapper(entity));
            }

            public string[] GetIds()
            {
                // Distinct removes repeated ids, so the array can be shorter than Count().
                return Storage.Get().Select(x => x.Id).Distinct().ToArray();
            }

            public void Add(CustomerSettingsViewWrapper instance)
            {
                Storage.Add(instance.CustomerSettingsView);
            }

            public bool Update(CustomerSettingsViewWrapper instance, string id)
            {
                return Storage.Update(instance.CustomerSettingsView, id);
            }

            public bool Delete(CustomerSettingsViewWrapper instance)
            {
                return Storage.Delete(instance.CustomerSettingsView);
            }

            public CustomerSettingsViewWrapper SetupInstance(IImportedInstance importedInstance)
            {
                // Expects the imported object to already be a wrapper. Any other type makes the
                // cast throw InvalidCastException, while null yields null.
                return (CustomerSettingsViewWrapper) importedInstance.Instance;
            }

            public int Count()
            {
                return Storage.Count();
            }
        }

        /// <summary>
        /// Thumbnails pass through an EmptyValidationService. Their raw Content is transferred
        /// together with the EntityId and EntityType they belong to.
        /// </summary>
        private class EntityThumbnailWrapperEntityConfiguration : EntityConfiguration<EntityThumbnail>
        {
            public EntityThumbnailWrapperEntityConfiguration(IDataTransferStorage<EntityThumbnail> service)
                : base(service, new EmptyValidationService<EntityThumbnail>(), "EntityThumbnail", false)
            {
                HasProperty(x => x.CreatedBy);
                HasProperty(x => x.CreatedOn);
                HasProperty(x => x.CustomerId);
                HasProperty(x => x.InternalId);
                HasProperty(x => x.LastModified);
                HasProperty(x => x.ModifiedBy);
                HasProperty(x => x.Version);
                HasProperty(x => x.EntityId);
                HasProperty(x => x.EntityType);
                HasProperty(x => x.MimeType);
                HasProperty(x => x.Content);
            }
        }

        /// <summary>
        /// Follows the same scheme as the thumbnail configuration, but is keyed by ItemId instead
        /// of entity id and type.
        /// </summary>
        private class ItemImageWrapperEntityConfiguration : EntityConfiguration<ItemImage>
        {
            public ItemImageWrapperEntityConfiguration(IDataTransferStorage<ItemImage> service)
                : base(service, new EmptyValidationService<ItemImage>(), "ItemImage", false)
            {
                HasProperty(x => x.CreatedBy);
                HasProperty(x => x.CreatedOn);
                HasProperty(x => x.CustomerId);
                HasProperty(x => x.InternalId);
                HasProperty(x => x.LastModified);
                HasProperty(x => x.ModifiedBy);
                HasProperty(x => x.Version);
                HasProperty(x => x.ItemId);
                HasProperty(x => x.MimeType);
                HasProperty(x => x.Content);
            }
        }

        /// <summary>
        /// Either storage may be null, and only entities whose storage is supplied are registered,
        /// thumbnails first. Passing only item image storage gives a context that holds just
        /// ItemImage.
        /// </summary>
        public ImagesDataTransferContext(
            IDataTransferStorage<EntityThumbnail> entityStorage,
            IDataTransferStorage<ItemImage> itemImageStorage)
            : base("Stock")
        {
            if (entityStorage != null)
                RegisterEntity(new EntityThumbnailWrapperEntityConfiguration(entityStorage));
            if (itemImageStorage != null)
                RegisterEntity(new ItemImageWrapperEntityConfiguration(itemImageStorage));
        }
    }
}
