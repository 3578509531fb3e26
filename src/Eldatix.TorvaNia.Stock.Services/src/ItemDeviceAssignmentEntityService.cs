/*
 * An entity service for ItemDeviceAssignment that adds no members of its own: it passes the
 * repository and copier to StockEntityService and null as the third base argument.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class ItemDeviceAssignmentEntityService : StockEntityService<ItemDeviceAssignment>, IItemDeviceAssignmentService
    {
        public ItemDeviceAssignmentEntityService(IItemDeviceAssignmentRepository itemDeviceAssignmentRepo, ObjectCopier copier) : base(itemDeviceAssignmentRepo, copier, null) { }
    }
}
