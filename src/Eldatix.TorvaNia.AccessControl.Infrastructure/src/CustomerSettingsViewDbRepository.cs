/*
 * Gives the customer settings view a database repository by binding CustomerSettingsView to the
 * EntityDbRepository base over the supplied DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class CustomerSettingsViewDbRepository : EntityDbRepository<CustomerSettingsView>, ICustomerSettingsViewRepository
    {
        public CustomerSettingsViewDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
