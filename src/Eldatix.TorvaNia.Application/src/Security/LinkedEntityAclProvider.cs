/*
 * Derives access to a child resource from its parent resource. An entity id is mapped to its
 * parent id, and the parent's per-entity rights decide the result. Only Write on the parent grants
 * anything, and it grants both Read and Write on the child; Deny, or no Write, grants nothing.
 * Create takes the parent provider's entity table and turns the parent permissions into global
 * entries for the child resource by the same rule.
 */
using System.Collections.Generic;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Security
{
    public class LinkedEntityAclProvider : IEntityAclProvider
    {
        /// <summary>
        /// Shared empty table used when no parent provider is given, so every entity lookup returns
        /// null.
        /// </summary>
        private static readonly IReadOnlyDictionary<EntityAclProvider.AclKey, AccessRight> EmptyPermissions =
            new Dictionary<EntityAclProvider.AclKey, AccessRight>();

        private readonly IReadOnlyDictionary<EntityAclProvider.AclKey, AccessRight> _parentEntityPermissions;
        private readonly IReadOnlyDictionary<EntityAclProvider.AclKey, AccessRight> _globalPermissions;
        private readonly IReadOnlyDictionary<string, string> _childToParent;
        private readonly string _resource;

        public static LinkedEntityAclProvider Create(
            IReadOnlyDictionary<string, string> childToParent,
            EntityAclProvider parentProvider,
            AccessRightInfo[] parentPermissions,
            string resource)
        {
            var parentEntityPermissions = parentProvider?.EntityPermissions ?? EmptyPermissions;

            var globalPermissions = new Dictionary<EntityAclProvider.AclKey, AccessRight>();

            // Every parent permission is keyed under the child resource, with no filtering by its
            // Entity.
            foreach (var permission in parentPermissions)
            {
                var key = new EntityAclProvider.AclKey(resource, permission.Name, permission.Type);
                // Only a key already granted counts as a duplicate; it is logged and the repeat is
                // skipped, whereas a repeat of a key that was not granted is evaluated again.
                if (globalPermissions.ContainsKey(key))
                {
                    TorvaNiaEventSource.Log.AclDataInconsistency(Thread.CurrentPrincipal.GetCustomerId(), resource, permission.Name, permission.Type.ToString());
                    continue;
                }

                // Write|Read becomes Read|Write, while Read alone or Write|Deny adds no entry, so
                // CheckAccess returns null for that name and type.
                if ((permission.Permissions & AccessRight.Write) == AccessRight.Write 
                    && (permission.Permissions & AccessRight.Deny) != AccessRight.Deny)
                {
                    globalPermissions.Add(key, AccessRight.Read | AccessRight.Write);
                }
            }

            return new LinkedEntityAclProvider(parentEntityPermissions, childToParent, globalPermissions, resource);
        }

        internal LinkedEntityAclProvider(
            IReadOnlyDictionary<EntityAclProvider.AclKey, AccessRight> parentEntityPermissions,
            IReadOnlyDictionary<string, string> childToParent, 
            IReadOnlyDictionary<EntityAclProvider.AclKey, AccessRight> globalPermissions, 
            string resource)
        {
            _parentEntityPermissions = parentEntityPermissions;
            _childToParent = childToParent;
            _globalPermissions = globalPermissions;
            _resource = resource;
        }

        public bool? CheckAccess(string name, AclType type, AccessRight requiredPermissions)
        {
            var probe = new EntityAclProvider.AclKey(_resource, name, type);
            return _globalPermissions.TryGetValue(probe, out var permissions)
                ? permissions.HasFlag(requiredPermissions)
                : (bool?) null;
        }

        public bool? CheckAccess(string id, string name, AclType type, AccessRight requiredPermissions)
        {
            // Ids without a parent mapping give null.
            if (!_childToParent.TryGetValue(id, out var parentId)) return null;

            var probe = new EntityAclProvider.AclKey(parentId, name, type);

            if (!_parentEntityPermissions.TryGetValue(probe, out var permissions)) return null;
            // A parent entry with Deny is treated like no entry and returns null.
            if(permissions.HasFlag(AccessRight.Deny)) return null;
            
            // Parent Read|Write makes Read, Write or both true; parent Read alone makes Read or
            // Write false.
            var effectivePermissions = permissions.HasFlag(AccessRight.Write)
                ? AccessRight.Read | AccessRight.Write
                : AccessRight.None;

            return effectivePermissions.HasFlag(requiredPermissions);
        }
    }
}
