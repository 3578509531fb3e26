using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Infrastructure
{
    public interface IEntityPermissionRepository : IEntityRepository<EntityPermission>
    {
    }
}
