/*
 * Registers which Document members take part in synchronization. The constructor hands storage,
 * validator and the name "Document" to the SynchronizationEntityConfiguration base. It then adds
 * one property path per HasProperty call, covering the document's own fields and its links to a
 * catalog and an item.
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DocumentEntityConfiguration : SynchronizationEntityConfiguration<Document>
    {
        public DocumentEntityConfiguration(IDataTransferStorage<Document> service, IEntityValidationService<Document> validator)
            : base(service, validator, typeof(Document).Name)
        {
            // None of these registrations chains IsRequired or AddedFromVersion, so each one uses
            // whatever HasProperty sets up by default.
            HasProperty((Expression<Func<Document, object>>)((document) => document.Name));
            HasProperty((Expression<Func<Document, object>>)((document) => document.DocumentType));
            HasProperty((Expression<Func<Document, object>>)((document) => document.ReferenceType));
            HasProperty((Expression<Func<Document, object>>)((document) => document.Path));
            HasProperty((Expression<Func<Document, object>>)((document) => document.ShowOnSfi));
            HasProperty((Expression<Func<Document, object>>)((document) => document.CatalogId));
            // ItemId and ItemInternalId are registered as a pair, the same way the item links are
            // in the custom field value and device assignment configurations.
            HasProperty((Expression<Func<Document, object>>)((document) => document.ItemId));
            HasProperty((Expression<Func<Document, object>>)((document) => document.ItemInternalId));
        }
    }
}
