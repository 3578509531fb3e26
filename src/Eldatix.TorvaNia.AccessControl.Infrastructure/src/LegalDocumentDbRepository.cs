/*
 * Persists legal documents through the change-tracking repository base, giving each new document a
 * GUID string Id when it has none.
 */
using System;
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure.Tracking;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class LegalDocumentDbRepository : ChangeTrackingEntityDbRepository<LegalDocument>, ILegalDocumentRepository
    {
        public LegalDocumentDbRepository(DbContext context) : base(context)
        {
        }

        public override void Add(LegalDocument item)
        {
            // A null or empty Id is replaced before base.Add runs. A non-empty Id is kept as
            // given.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }
    }
}
