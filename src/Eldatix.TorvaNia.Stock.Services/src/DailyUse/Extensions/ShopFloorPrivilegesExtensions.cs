using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
    /// <summary>
    /// We need to constraint the access relatively to the specilized lines of the vendor/supplier
    /// That's why we need to check if a user or a role has access to a doc type
    /// </summary>
    internal static class ShopFloorPrivilegesExtensions
    {
        /// <summary>
        /// Search if access is allowed or denied. if there is a denied acces the first access type takes 
        /// the lead after an allow search Does not check the global shopFloor privilege.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="getPrivilege">A function that takes a ShopFloorPrivilege and returns true or false.</param>
        /// <returns></returns>
        public static bool HasPrivilege(this IShopFloorPrivilegesRepository repository, 
           System.Func<ShopFloorPrivileges, bool> getPrivilege)
        {
            var userName = Thread.CurrentPrincipal.GetUserName();
            var role = Thread.CurrentPrincipal.GetRole();
            // Entries are matched by name only; whether an entry is a user or a role entry is
            // checked below.
            var priv = repository.Get().Where(x => x.Name == userName || x.Name == role).ToArray();

            // if we don't have an entry for the current user or role -> disable select
            if (!priv.Any(getPrivilege))
            {
                // No granting entry for the user or the role, including no entry at all, denies
                // the action.
                return false;
            }

            // if we have an entry on the user that authorize this action we allow the operation
            if (priv.Any(x => getPrivilege(x) && x.Name == userName && x.Type == AclType.User))
            {
                // A granting user-level entry wins even if the role entry denies.
                return true;
            }

            // if we have an entry on the user's role that authorize this action we allow the operation
            // which has no deny at user level
            if (priv.Any(x => getPrivilege(x) && x.Name == role && x.Type == AclType.Role) &&
                !priv.Any(x => !getPrivilege(x) && x.Name == userName && x.Type == AclType.User))
            {
                // A role grant applies only when no user-level entry for the same user refuses the
                // action.
                return true;
            }

            // default disable the operation
            return false;
        }
    }
}
