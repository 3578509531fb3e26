using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Application.Security.Contracts
{
    /// <summary>
    /// Access rights of one entity type (implemented by EntityAclProvider and
    /// LinkedEntityAclProvider). Null means the lists hold no answer.
    /// </summary>
    public interface IEntityAclProvider
    {
        bool? CheckAccess(string name, AclType type, AccessRight requiredPermissions);

        bool? CheckAccess(string id, string name, AclType type, AccessRight requiredPermissions);
    }
}
