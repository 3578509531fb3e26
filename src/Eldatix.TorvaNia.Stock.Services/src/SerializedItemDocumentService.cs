/*
 * Assigns identifiers to serialized item documents before the inherited stock entity add stores
 * them. An empty Id gets a fresh repository-generated value, and an Id containing the #ID# marker
 * has that marker replaced.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class SerializedItemDocumentService : StockEntityService<SerializedItemDocument>, ISerializedItemDocumentService
    {
        public SerializedItemDocumentService(ISerializedItemDocumentRepository repository, ObjectCopier copier)
            : base(repository, copier, null)
        {
        }

        public override void Add(SerializedItemDocument item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            else if (item.Id.Contains("#ID#"))
            {
                // Every occurrence of the marker is replaced with one single generated value, and
                // the rest of the Id is kept.
                item.Id = item.Id.Replace("#ID#", Repository.GetId());
            }

            base.Add(item);
        }
    }
}
