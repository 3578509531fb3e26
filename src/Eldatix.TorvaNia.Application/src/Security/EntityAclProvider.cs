/*
 * Answers access checks for one resource from two tables. The first holds per-entity ACL entries
 * keyed by entity id, name and type; the second holds the resource's global permissions keyed by
 * resource, name and type. Create builds both and rejects any duplicate key by logging an
 * inconsistency and throwing. Each CheckAccess overload looks up its key and reports whether the
 * stored rights contain every required flag, or null when no entry exists, which leaves the
 * decision to the caller. AclKey is the key type, also used by LinkedEntityAclProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application.Security
{
    public class EntityAclProvider : IEntityAclProvider
    {
        private readonly string _resource;

        public static EntityAclProvider Create(AccessRightInfo[] aclEntities, AccessRightInfo[] permissions, string resource)
        {
            var entityPermissions = new Dictionary<AclKey, AccessRight>();
            
            // Every ACL entry is kept whatever its Entity, keyed by that entity id; a repeated id,
            // name and type aborts construction.
            foreach (var entity in aclEntities)
            {
                var key = new AclKey(entity.Entity, entity.Name, entity.Type);
                if (entityPermissions.ContainsKey(key))
                {
                    TorvaNiaEventSource.Log.AclDataInconsistency(Thread.CurrentPrincipal.GetCustomerId(), key.ToString(), entity.Name, entity.Type.ToString());
                    throw new InvalidOperationException(string.Format("Multiple records of same ID in the acl table: {0} for {1}@{2}", resource, entity.Name, entity.Type));
                }
                entityPermissions.Add(key, entity.Permissions);
            }

            var globalPermissions = new Dictionary<AclKey, AccessRight>();
            
            // Only permissions whose Entity equals resource are kept; all others are ignored.
            foreach (var permission in permissions.Where(p => p.Entity == resource))
            {
                var key = new AclKey(resource, permission.Name, permission.Type);
                if (globalPermissions.ContainsKey(key))
                {
                    TorvaNiaEventSource.Log.AclDataInconsistency(Thread.CurrentPrincipal.GetCustomerId(), resource, permission.Name, permission.Type.ToString());
                    throw new InvalidOperationException(string.Format("Multiple records of same ID in the global permissions table: {0} for {1}@{2}", resource, permission.Name, permission.Type));
                }
                globalPermissions.Add(key, permission.Permissions);
            }

            return new EntityAclProvider(entityPermissions, globalPermissions, resource);
        }

        /// <summary>
        /// Internal so that LinkedEntityAclProvider can reuse a parent provider's per-entity table.
        /// </summary>
        internal IReadOnlyDictionary<AclKey, AccessRight> EntityPermissions { get; }
        internal IReadOnlyDictionary<AclKey, AccessRight> GlobalPermissions { get; }

        internal EntityAclProvider(IReadOnlyDictionary<AclKey, AccessRight> entityPermissions, 
            IReadOnlyDictionary<AclKey, AccessRight> globalPermissions, 
            string resource)
        {
            EntityPermissions = entityPermissions;
            GlobalPermissions = globalPermissions;
            _resource = resource;
        }

        public bool? CheckAccess(string name, AclType type, AccessRight requiredPermissions)
        {
            var probe = new AclKey(_resource, name, type);
            // HasFlag is true only when every required bit is stored: stored Read|Write satisfies
            // Read, but stored Read fails Read|Write.
            return GlobalPermissions.ContainsKey(probe) ? 
                GlobalPermissions[probe].HasFlag(requiredPermissions) : 
                (bool?) null;
        }

        /// <summary>
        /// The key uses the entity id in place of the resource, matching how Create keyed the ACL
        /// entries.
        /// </summary>
        public bool? CheckAccess(string id, string name, AclType type, AccessRight requiredPermissions)
        {
            var probe = new AclKey(id, name, type);
            return EntityPermissions.ContainsKey(probe) ? 
                EntityPermissions[probe].HasFlag(requiredPermissions) : 
                (bool?)null;
        }

        /// <summary>
        /// Value key equal when the type and both strings match; interning makes equal ids and
        /// names from many entries share one string instance.
        /// </summary>
        internal readonly struct AclKey : IEquatable<AclKey>
        {
            private readonly string _identifier;
            private readonly string _name;
            private readonly AclType _type;

            public AclKey(string identifier, string name, AclType type)
            {
                _identifier = identifier == null ? null : string.Intern(identifier);
                _name = name == null ? null : string.Intern(name);
                _type = type;
            }

            public bool Equals(AclKey other)
            {
                return _type == other._type && _identifier == other._identifier && _name == other._name;
            }

            public override bool Equals(object obj)
            {
                return obj is AclKey key && Equals(key);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(_identifier, _name, _type);
            }

            /// <summary>
            /// Formats as identifier@name(type), the form logged for duplicate ACL entries.
            /// </summary>
            public override string ToString()
            {
                return $"{_identifier}@{_name}({_type})";
            }
        }
    }
}
