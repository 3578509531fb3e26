/*
 * Entity granting AccessRight permissions under a name and AclType, keyed by an EntityType string
 * rather than an entity id.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model.AccessControl
{
    public class EntityPermission : Entity, IAclType
    {
        public string Name { get; set; }
        public AclType Type { get; set; }
        public AccessRight Permissions { get; set; }
        public string EntityType { get; set; }
    }
}
