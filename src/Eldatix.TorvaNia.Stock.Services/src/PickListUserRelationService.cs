/*
 * Stores pick list user relations through the shared entity service, filling in a GUID string id
 * when none is given, and removes all relations belonging to one pick list.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class PickListUserRelationService : StockEntityService<PickListUserRelation>, IPickListUserRelationService
    {
        public PickListUserRelationService(IPickListUserRelationRepository repository, ObjectCopier copier)
            : base(repository, copier)
        {
        }

        public override void Add(PickListUserRelation item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }

        public void DeleteForPickList(string pickListId)
        {
            // ToList reads every matching id before any Delete call, so the repository is not
            // changed while its query is still being enumerated; a pick list with no relations
            // leaves the loop empty.
            foreach (var id in Repository.Get()
                                        .Where(x => x.PickListId == pickListId)
                                        .Select(x => x.Id)
                                        .ToList())
            {
                Repository.Delete(id);
            }
        }
    }
}
