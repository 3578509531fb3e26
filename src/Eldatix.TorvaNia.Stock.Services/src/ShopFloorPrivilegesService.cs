/*
 * Resolves the shop-floor privileges for a user. An entry for the user name is preferred, then an
 * entry for the user's group. If neither exists, the method builds a group entry that grants every
 * privilege and returns it without saving it.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public sealed class ShopFloorPrivilegesService : IShopFloorPrivilegesService
    {
        private readonly IShopFloorPrivilegesRepository _repository;

        public ShopFloorPrivilegesService(IShopFloorPrivilegesRepository repository)
        {
            _repository = repository;
        }

        public ShopFloorPrivileges Get(string userName, string userGroup)
        {
            // If several entries share the same name and type, FirstOrDefault returns the first
            // one the query yields.
            var entity = _repository.Get().FirstOrDefault(x => x.Type == AclType.User && x.Name == userName);

            if (entity == null)
            {
                entity = _repository.Get().FirstOrDefault(x => x.Type == AclType.Group && x.Name == userGroup);

                if (entity == null)
                {
                    // The default Id is the group name followed by the group type in parentheses.
                    // The customer comes from the principal on the current thread, so this path
                    // depends on that principal being set.
                    entity = new ShopFloorPrivileges();
                    entity.Id = string.Format("{0}({1})", userGroup, AclType.Group);
                    entity.CustomerId = Thread.CurrentPrincipal.GetCustomerId();
                    entity.Name = userGroup;
                    entity.Type = AclType.Group;

                    // Every flag is granted, including the two rule overrides below, so a group
                    // with no stored entry has no restrictions.
                    entity.CanAssignItems = true;
                    entity.CanCancelPick = true;
                    entity.CanChangeQuantityDuringPick = true;
                    entity.CanConfirmPickReturnQuantity = true;
                    entity.CanExitApplication = true;
                    entity.CanPerformInventory = true;
                    entity.CanPerformInventoryDuringRestock = true;
                    entity.CanPickFromPredefinedPickLists = true;
                    entity.CanPickItems = true;
                    entity.CanPickPhaseInItems = true;
                    entity.CanRestock = true;
                    entity.CanRestockWithoutOrder = true;
                    entity.CanReturnAsNotUsed = true;
                    entity.CanReturnAsScrap = true;
                    entity.CanReturnAsUsed = true;
                    entity.CanReturnForRecycle = true;
                    entity.CanReturnForService = true;
                    entity.CanSeePrice = true;
                    entity.CanSetupLocations = true;
                    entity.CanUpdateSfiApplication = true;

                    entity.CanOverrideCaRules = true;
                    entity.CanOverridePickRules = true;
                }
            }

            return entity;
        }

    }
}
