/*
 * Abstract entity pairing a name, an AclType and AccessRight permissions; each subclass must
 * supply the EntityId it refers to.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.AccessControl
{
    public abstract class Acl : Entity, IAclType
    {
        public abstract string EntityId { get;  }

        public string Name { get; set; }
        public AclType Type { get; set; }
        public AccessRight Permissions { get; set; }
    }
}
