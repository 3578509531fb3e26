/*
 * Repository for item action quantities. It sits on the change-sensitive daily-use base rather
 * than the deletable one.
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
    /// No members are added; all behavior is inherited from the base.
    /// </summary>
    public class ItemActionQuantitiesRepository
        : DailyUseChangeSensitiveEntityDbRepository<ItemActionQuantity>, IItemActionQuantitiesRepository
    {
        public ItemActionQuantitiesRepository(DbContext ctx) : base(ctx) { }
    }
}
