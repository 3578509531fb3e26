/*
 * Holds inventory item assignments through the plain EntityDbRepository base, with no change
 * tracking and no key resolution of its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class InventoryItemAssignmentDbRepository : EntityDbRepository<InventoryItemAssignment>, IInventoryItemAssignmentRepository
  {
    public InventoryItemAssignmentDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }
  }
}
