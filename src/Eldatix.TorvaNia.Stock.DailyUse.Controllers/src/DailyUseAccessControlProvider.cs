/*
 * Supplies access-control data for the daily-use stock controllers from repositories resolved out
 * of a private Autofac container. Entity ACLs and per-privilege action permission sets are rebuilt
 * whenever the base class asks for them. A reload check compares device synchronization timestamps
 * with the last one seen. Each method opens its own lifetime scope and fully materializes query
 * results before that scope is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using PrivilegeCode = Eldatix.TorvaNia.Domain.Model.Lookups.PrivilegeCode;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class DailyUseAccessControlProvider : AccessControlProvider
    {
        /// <summary>
        /// Built once in the constructor and shared by every call; repositories are never resolved
        /// from it directly, only from short-lived child scopes.
        /// </summary>
        private readonly IContainer _container;
        /// <summary>
        /// Newest device synchronization time already accounted for; a reload is reported only when
        /// a device shows a later one.
        /// </summary>
        private DateTimeOffset _lastSynchronization;
        /// <summary>
        /// Time of the last database check, used to skip the device query if another check ran
        /// within the previous five seconds.
        /// </summary>
        private DateTimeOffset _lastCheck;

        public DailyUseAccessControlProvider(IWorkflowFactory workflowFactory)
            : base(false, AccessRight.Controller)
        {
            _container = new DailyUseContainerBuilder()
                                .CreateContainer(workflowFactory, false);
            // MinValue makes the first ShouldReload call query the devices, and any non-null
            // synchronization time then counts as newer.
            _lastSynchronization = _lastCheck = DateTimeOffset.MinValue;
        }

        protected override IDictionary<string, IEntityAclProvider> GetEntityAclProviders()
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                // Permissions are read once and shared by all five entity ACL providers below;
                // ToArray runs the query while the scope's repositories are still alive.
                var permissions = FilterEntityPermissions(scope.Resolve<IEntityPermissionRepository>(), null).ToArray();

                // Each ACL query is also materialized with ToArray inside the using block, because
                // the repositories are disposed with the scope when this method returns.
                return new Dictionary<string, IEntityAclProvider>
                {
                    { $"Stock", EntityAclProvider.Create(FilterAcl(scope.Resolve<IStockAclRepository>()).ToArray(), permissions, $"Stock") },
                    { $"Device", EntityAclProvider.Create(FilterAcl(scope.Resolve<IDeviceAclRepository>()).ToArray(), permissions, $"Device") },
                    { $"StorageDevice", EntityAclProvider.Create(FilterAcl(scope.Resolve<IStorageDeviceAclRepository>()).ToArray(), permissions, $"StorageDevice") },
                    { $"Item", EntityAclProvider.Create(FilterAcl(scope.Resolve<IItemAclRepository>()).ToArray(), permissions, $"Item") },
                    { $"ItemActionList", EntityAclProvider.Create(FilterAcl(scope.Resolve<IItemActionListAclRepository>()).ToArray(), permissions, $"ServiceCalibrationListInternal") }
                };
            }
        }

        protected override IDictionary<string, HashSet<string>> GetActionPermissions()
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                var privileges = scope.Resolve<IShopFloorPrivilegesRepository>()
                    .Get();

                // ToDictionary throws ArgumentException if two privileges produce the same action
                // key, so name and type pairs must be unique.
                var actionPermissions = privileges
                    .ToDictionary(privilege => GetActionKey(privilege.Name, privilege.Type), GetPermissionsSet);

                return actionPermissions;
            }
        }

        /// <summary>
        /// Returns true only when some device reports a synchronization newer than
        /// _lastSynchronization, and advances that mark so the same change is not reported twice.
        /// </summary>
        protected override bool ShouldReload()
        {
            var timestamp = DateTimeOffset.UtcNow.ToUniversalTime();

            // Throttle: if the last check was under five seconds ago, it answers false without
            // touching the database.
            if (_lastCheck.ToUniversalTime().AddSeconds(5) > timestamp)
                return false;

            using (var scope = _container.BeginLifetimeScope())
            {
                // Per device, the newest of its three nullable timestamps is taken; if all three
                // are null, DefaultIfEmpty yields null and the device is filtered out. Example:
                // mark 10:00:00 and values 10:00:05, null, 10:00:07 give 10:00:07, which passes
                // the filter and becomes the candidate.
                var latest = scope.Resolve<IDeviceInformationRepository>().Get()
                                .Select(x => new
                                             {
                                                 x.LastSynchronizedOn,
                                                 x.ApChangesLastSynchronizedOn,
                                                 x.SfiChangesLastSynchronizedOn
                                             })
                                .AsEnumerable()
                                .Select(x => new { LastSynchronizedOn = new[] { x.LastSynchronizedOn, x.ApChangesLastSynchronizedOn, x.SfiChangesLastSynchronizedOn }.Where(i => i.HasValue).DefaultIfEmpty().Max() })
                                .Where(info => info.LastSynchronizedOn?.ToUniversalTime() > _lastSynchronization.ToUniversalTime())
                                .OrderByDescending(info => info.LastSynchronizedOn?.ToUniversalTime())
                                .FirstOrDefault();

                // With a newer sync, the check time becomes that sync time rather than now;
                // without one, it becomes the current time, which starts the five-second throttle.
                _lastCheck = latest?.LastSynchronizedOn?.ToUniversalTime() ?? timestamp.ToUniversalTime();
                // Without a newer sync, the mark stays unchanged, so an older device timestamp can
                // never move it backwards.
                _lastSynchronization = latest?.LastSynchronizedOn?.ToUniversalTime() ?? _lastSynchronization.ToUniversalTime();

                return latest != null;
            }
        }

        /// <summary>
        /// Builds one privilege's action set by pairing each of its boolean flags with the matching
        /// privilege code.
        /// </summary>
        private static HashSet<string> GetPermissionsSet(ShopFloorPrivileges privileges)
        {
            var permissions = new HashSet<string>();

            // Each call returns the set it was given, which lets the calls chain; all of them fill
            // the same instance returned below.
            permissions.AddActionPermission(privileges.CanAssignItems, PrivilegeCode.Assign)
                        .AddActionPermission(privileges.CanConfirmPickReturnQuantity, PrivilegeCode.ConfirmPickReturn)
                        .AddActionPermission(privileges.CanExitApplication, PrivilegeCode.ExitApplication)
                        .AddActionPermission(privileges.CanPerformInventory, PrivilegeCode.PerformInventory)
                        .AddActionPermission(privileges.CanPerformInventoryDuringRestock, PrivilegeCode.PerformInventoryDuringRestock)
                        .AddActionPermission(privileges.CanRestock, PrivilegeCode.Restock)
                        .AddActionPermission(privileges.CanRestockWithoutOrder, PrivilegeCode.RestockWithoutOrder)
                        .AddActionPermission(privileges.CanSeePrice, PrivilegeCode.SeePrice)
                        .AddActionPermission(privileges.CanOverridePickRules, PrivilegeCode.OverridePickRules)
                        .AddActionPermission(privileges.CanOverrideCaRules, PrivilegeCode.OverrideCaRules)
                        .AddActionPermission(privileges.CanReturnAsUsed, PrivilegeCode.ReturnAsUsed)
                        .AddActionPermission(privileges.CanReturnAsNotUsed, PrivilegeCode.ReturnAsNotUsed)
                        .AddActionPermission(privileges.CanReturnForService, PrivilegeCode.ReturnForService)
                        .AddActionPermission(privileges.CanReturnAsScrap, PrivilegeCode.ReturnAsScrap)
                        .AddActionPermission(privileges.CanReturnForRecycle, PrivilegeCode.ReturnForRecycle)
                        .AddActionPermission(privileges.CanUpdateSfiApplication, PrivilegeCode.UpdateSfiApplication)
                        .AddActionPermission(privileges.CanPickItems, PrivilegeCode.Pick)
                        .AddActionPermission(privileges.CanPickFromPredefinedPickLists, PrivilegeCode.PickFromPredefinedPickLists)
                        .AddActionPermission(privileges.CanSetupLocations, PrivilegeCode.SetupLocations)
                        .AddActionPermission(privileges.CanChangeQuantityDuringPick, PrivilegeCode.ChangeQuantityDuringPick)
                        .AddActionPermission(privileges.CanCancelPick, PrivilegeCode.CancelPick)
                        .AddActionPermission(privileges.CanPickPhaseInItems, PrivilegeCode.PickPhaseInItems);

            return permissions;
        }
    }
}
