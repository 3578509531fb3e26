/*
 * Stores pick list cost allocation relations through the shared entity service, giving each
 * relation a new GUID string id when it arrives without one.
 */
using System;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class PickListCARelationService : StockEntityService<PickListCARelation>, IPickListCARelationService
    {
        public PickListCARelationService(IPickListCARelationRepository repository, ObjectCopier copier)
            : base(repository, copier)
        {            
        }

        public override void Add(PickListCARelation item)
        {
            // A caller-supplied id is kept unchanged; only a null or empty id is replaced before
            // the base add runs.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }
    }
}
