/*
 * Change-tracking repository for transfer lists with no logic of its own; one class serves both
 * the regular and the administration transfer list contracts.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class TransferListDbRepository : ChangeTrackingEntityDbRepository<TransferList>, ITransferListRepository, IAdministrationTransferListRepository
    {
        public TransferListDbRepository(DbContext dataContext) : base(
            dataContext)
        {
        }
    }
}
