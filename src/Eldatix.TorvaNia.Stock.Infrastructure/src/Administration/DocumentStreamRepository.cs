/*
 * Binds the customer-keyed blob document storage to the "ssdocuments" container as
 * IDocumentStreamRepository; upload, download and delete come from the base class.
 */
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration
{
    public class DocumentStreamRepository : BlobDocumentStreamRepository, IDocumentStreamRepository
    {
        public DocumentStreamRepository(IBlobClient blobClient) 
            : base(blobClient)
        { }

        protected override string BlobContainerName => "ssdocuments";
    }
}
