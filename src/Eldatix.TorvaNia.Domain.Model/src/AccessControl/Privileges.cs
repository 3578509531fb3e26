/*
 * Abstract entity with only a name and an AclType, and no permissions.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.AccessControl
{
    public abstract class Privileges : Entity
    {
        public string Name { get; set; }
        public AclType Type { get; set; }
    }
}
