/*
 * Decides whether a principal may perform an action on a resource, using two lookups that
 * subclasses supply: per-resource entity ACL providers and per-principal sets of action names.
 * CheckAccess maps the action to an AccessRight. Mapped actions go to the resource's entity ACL
 * provider and unmapped ones to the action-permission sets, and in both cases a user-level answer
 * wins over a role-level one. Both lookups start empty and are replaced together by Reload, which
 * runs only when ReloadIfRequired sees the subclass's ShouldReload return true. FilterAcl and
 * FilterEntityPermissions help subclasses build those lookups from repositories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Security
{
    public abstract class AccessControlProvider : IAccessControlProvider
    {
        /// <summary>
        /// Keyed by resource name. Reload replaces it by assignment rather than editing it, so a
        /// lookup reads either the whole old dictionary or the whole new one.
        /// </summary>
        private IDictionary<string, IEntityAclProvider> _aclProviders = new Dictionary<string, IEntityAclProvider>();
        /// <summary>
        /// Keyed by GetActionKey(name, type), e.g. "alice(User)"; each set holds the action names
        /// that principal may run.
        /// </summary>
        private IDictionary<string, HashSet<string>> _actionPermissions = new Dictionary<string, HashSet<string>>();

        protected abstract IDictionary<string, IEntityAclProvider> GetEntityAclProviders();
        protected abstract IDictionary<string, HashSet<string>> GetActionPermissions();
        protected abstract bool ShouldReload();

        /// <summary>
        /// When true, FilterAcl yields no rows; FilterEntityPermissions does not look at it.
        /// </summary>
        protected bool PermissionsOnly { get; }
        protected string Name { get; }
        protected AccessRight ReadAccessRight { get; }

        protected AccessControlProvider(bool permissionsOnly, AccessRight readAccessRight = AccessRight.AllTeams)
        {
            PermissionsOnly = permissionsOnly;
            Name = GetType().Name;
            ReadAccessRight = readAccessRight;
            if (permissionsOnly)
            {
                Name += " (permissions only)";
            }
        }

        /// <summary>
        /// Principals whose client id equals "erp_client" skip every check; subclasses can override
        /// this.
        /// </summary>
        protected virtual bool ShouldCheckAccess(IPrincipal principal, string resource, string action, string id)
        {
            if (string.Equals(principal.GetClientId(), "erp_client"))
            {
                return false;
            }

            return true;
        }

        public bool CheckAccess(IPrincipal principal, string resource, string action, string id)
        {
            if (!ShouldCheckAccess(principal, resource, action, id))
            {
                return true;
            }

            var userName = principal.GetUserName();
            var role = principal.GetRole();

            // Only the five names in Transform yield a value; any other action is looked up as a
            // named permission.
            var accessRight = Transform(action);

            if (!accessRight.HasValue)
            {
                // Because != binds tighter than ??, this reads as user ?? (role != false). A user
                // entry decides alone; otherwise access is denied only when the role entry exists
                // and lacks the action. With no entry for either, access is granted.
                return CheckActionPermission(userName, AclType.User, action) ??
                       CheckActionPermission(role, AclType.Role, action) != false;
            }

            var entityAclProvider = GetEntityAclProvider(resource);
            if (entityAclProvider == null)
            {
                // A resource with no registered ACL provider is not restricted.
                return true;
            }

            // A check without an id goes at list level
            if (string.IsNullOrEmpty(id))
            {
                // Same user-then-role precedence as the action check, applied to the provider's
                // list-level answer.
                return entityAclProvider
                    .CheckAccess(userName, AclType.User, accessRight.Value) ??
                       entityAclProvider
                           .CheckAccess(role, AclType.Role, accessRight.Value) != false;
            }

            // If we have something it takes precence
            return entityAclProvider
                       .CheckAccess(id, userName, AclType.User, accessRight.Value) ??
                   entityAclProvider
                       .CheckAccess(id, role, AclType.Role, accessRight.Value) != false;
        }

        /// <summary>
        /// Returns null when the principal has no entry, so the caller can fall through from user
        /// to role; an empty set yields false instead.
        /// </summary>
        private bool? CheckActionPermission(string name, AclType type, string action)
        {
            if (!_actionPermissions.ContainsKey(GetActionKey(name, type)))
            {
                return null;
            }

            return _actionPermissions[GetActionKey(name, type)].Contains(action);
        }

        private IEntityAclProvider GetEntityAclProvider(string resource)
        {
            if (!_aclProviders.ContainsKey(resource))
            {
                return null;
            }

            return _aclProviders[resource];
        }

        /// <summary>
        /// Both lookups are swapped from the subclass factories, and the elapsed time is logged
        /// with the current principal's customer id.
        /// </summary>
        private IAccessControlProvider Reload()
        {
            var timer = new Stopwatch();
            timer.Start();

            _aclProviders = GetEntityAclProviders();
            _actionPermissions = GetActionPermissions();

            timer.Stop();
            TorvaNiaEventSource.Log.AccessControlProviderReloaded(Thread.CurrentPrincipal.GetCustomerId(), Name,
                timer.Elapsed.ToString());
            return this;
        }

        public IAccessControlProvider ReloadIfRequired()
        {
            if (!ShouldReload())
            {
                return this;
            }

            return Reload();
        }

        /// <summary>
        /// The type suffix keeps a user and a role with the same name apart, e.g. "admin(User)" and
        /// "admin(Role)".
        /// </summary>
        protected string GetActionKey(string name, AclType type)
        {
            return $"{name}({type})";
        }

        protected IEnumerable<AccessRightInfo> FilterAcl<TAclEntity>(IEntityRepository<TAclEntity> aclRepository) where TAclEntity : Acl, new()
        {
            if (PermissionsOnly)
                return Enumerable.Empty<AccessRightInfo>();

            var query = aclRepository.Get();
            if (ReadAccessRight == AccessRight.AllTeams)
            {
                // && binds tighter than ||, so user rows always pass, and role rows pass unless
                // Permissions equals AllCrud or 15.
                query = query.Where(x => x.Type == AclType.Role && (int)x.Permissions != (int)AccessRight.AllCrud && (int)x.Permissions != 15 || x.Type == AclType.User);
            }
            else if (ReadAccessRight == AccessRight.LimitedToTeam)
            {
                query = query.Where(x => x.Type == AclType.Role && (int)x.Permissions < 32 || x.Type == AclType.User);
            }

            // The anonymous projection runs in the query; the Split then runs in memory and keeps
            // the Id text before the first '@'. For example, "Order@7" gives Entity "Order", and
            // an Id without '@' is kept whole.
            return query.Select(x => new { x.Id, x.Name, x.Permissions, x.Type }).AsEnumerable().Select(x => new AccessRightInfo
            {
                Name = x.Name,
                Type = x.Type,
                Entity = x.Id.Split('@').First(),
                Permissions = x.Permissions
            });
        }

        /// <summary>
        /// Applies the same role filtering as FilterAcl but stays an IQueryable; a null entityName
        /// keeps every entity type.
        /// </summary>
        protected IQueryable<AccessRightInfo> FilterEntityPermissions(IEntityPermissionRepository entityPermissionRepository, string entityName)
        {
            var query = entityPermissionRepository.Get();
            if (entityName != null)
            {
                query = query
                    .Where(x => x.EntityType == entityName);
            }

            if (ReadAccessRight == AccessRight.AllTeams)
            {
                query = query
                    .Where(x => x.Type == AclType.Role && (int)x.Permissions != (int)AccessRight.AllCrud && (int)x.Permissions != 15 || x.Type == AclType.User);
            }
            else if (ReadAccessRight == AccessRight.LimitedToTeam)
            {
                query = query
                    .Where(x => x.Type == AclType.Role && (int)x.Permissions < 32 || x.Type == AclType.User);
            }

            return query
                .Select(x => new AccessRightInfo
                {
                    Name = x.Name,
                    Type = x.Type,
                    Entity = x.EntityType,
                    Permissions = x.Permissions
                });
        }

        /// <summary>
        /// Matching is case-sensitive, so "get" maps to null and is treated as a named permission.
        /// </summary>
        private AccessRight? Transform(string action)
        {
            switch (action)
            {
                case "GetShopFloorInterface":
                    return AccessRight.LimitedToTeam;
                case "Get":
                    return AccessRight.AllTeams;
                case "Post":
                    return AccessRight.Create;
                case "Put":
                    return AccessRight.Update;
                case "Delete":
                    return AccessRight.Delete;
            }

            return null;
        }
    }

    public static class PermissionsSetExtensions
    {
        /// <summary>
        /// Adds the code's name only when value is true and returns the same set, so calls can be
        /// chained.
        /// </summary>
        public static HashSet<string> AddActionPermission(this HashSet<string> set, bool value, PrivilegeCode code)
        {
            if (value)
            {
                set.Add(code.ToString());
            }

            return set;
        }
    }

    public sealed class AccessRightInfo
    {
        public string Name { get; set; }
        public AclType Type { get; set; }
        public AccessRight Permissions { get; set; }
        public string Entity { get; set; }
    }
}
