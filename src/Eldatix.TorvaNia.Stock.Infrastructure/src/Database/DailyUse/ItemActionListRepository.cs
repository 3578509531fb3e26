/*
 * Repository for item action lists. Every operation comes from
 * DailyUseDeletableEntityDbRepository.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    /// <summary>
    /// Implements IItemActionListRepository purely through the inherited deletable-entity members.
    /// </summary>
    public class ItemActionListRepository
        : DailyUseDeletableEntityDbRepository<ItemActionList>, IItemActionListRepository
    {
        public ItemActionListRepository(System.Data.Entity.DbContext dbContext) : base(dbContext)
        {
        }
    }
}
