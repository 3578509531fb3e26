/*
 * Repository for transfer list items, serving both regular and administration contracts, whose
 * internal-id step copies the parent list's InternalId from the list repository.
 */
using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class TransferListItemDbRepository : ChangeTrackingEntityDbRepository<TransferListItem>, ITransferListItemRepository, IAdministrationTransferListItemRepository
    {
        private readonly ITransferListRepository _lists;

        public TransferListItemDbRepository(DbContext dataContext, ITransferListRepository lists) : base(dataContext)
        {
            _lists = lists;
        }

        protected override void UpdateInternalIds(TransferListItem item)
        {
            // The list is looked up by TransferListId on every call, so an item moved to another
            // list picks up that list's internal id.
            var list = _lists.Get(item.TransferListId);
            item.TransferListInternalId = list.InternalId;
            base.UpdateInternalIds(item);
        }
    }
}
