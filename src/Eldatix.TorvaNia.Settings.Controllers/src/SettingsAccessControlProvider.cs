/*
 * Supplies the settings module's access rules to ContainerAccessControlProvider, using a container
 * built by SettingsModuleContainerBuilder with isPerRequest false. Action permissions come from
 * every AdminPortalPrivileges record. Each record is keyed by its name and type, and its flags are
 * mapped to a set of privilege codes. No entity ACL providers are registered, so that map is
 * always empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Application.Security;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class SettingsAccessControlProvider : ContainerAccessControlProvider
    {
        public SettingsAccessControlProvider()
            : base(SettingsModuleContainerBuilder.Build(false), false)
        {
        }

        protected override IDictionary<string, HashSet<string>> GetActionPermissions()
        {
            // The lifetime scope bounds the repository resolved from the shared container to this
            // one read.
            using (var scope = Container.BeginLifetimeScope())
            {
                var repository = scope.Resolve<IAdminPortalPrivilegesRepository>();
                var allPrivileges = repository.Get();

                // ToDictionary throws if two privilege records produce the same action key.
                return allPrivileges.ToDictionary(
                    privileges => base.GetActionKey(privileges.Name, privileges.Type),
                    GetPermissionsSet);
            }
        }

        /// <summary>
        /// Pairs each of six permission flags with its PrivilegeCode through AddActionPermission,
        /// which returns the set so the calls chain.
        /// </summary>
        private static HashSet<string> GetPermissionsSet(AdminPortalPrivileges privileges)
        {
            return new HashSet<string>()
                .AddActionPermission(privileges.CanAccessGeneralSettings, PrivilegeCode.EditGeneral)
                .AddActionPermission(privileges.CanAccessDiagnostics, PrivilegeCode.EditDiagnostics)
                .AddActionPermission(privileges.CanAccessIntegrations, PrivilegeCode.EditIntegrationSettings)
                .AddActionPermission(privileges.CanRunTasks, PrivilegeCode.RunTasks)
                .AddActionPermission(privileges.CanAccessEventLog, PrivilegeCode.ViewEventLog)
                .AddActionPermission(privileges.CanAccessDashboard, PrivilegeCode.ViewDashboard);
        }

        protected override IDictionary<string, IEntityAclProvider> GetEntityAclProviders()
        {
            using (Container.BeginLifetimeScope())
            {
                // Keys compare case-insensitively, so lookups ignore the casing of entity names.
                return new Dictionary<string, IEntityAclProvider>(StringComparer.InvariantCultureIgnoreCase);
            }
        }
    }
}
