/*
 * Binds the customer-keyed blob document storage to the "ssserialitemdocuments" container as
 * ISerializedItemDocumentStreamRepository; all stream handling comes from the base class.
 */
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration
{
    public class SerializedItemDocumentStreamRepository : BlobDocumentStreamRepository, ISerializedItemDocumentStreamRepository
    {
        public SerializedItemDocumentStreamRepository(IBlobClient blobClient)
            : base(blobClient)
        { }

        protected override string BlobContainerName => "ssserialitemdocuments";
    }
}
