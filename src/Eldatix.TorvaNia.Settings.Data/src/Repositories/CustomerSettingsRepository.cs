/*
 * Repository for CustomerSettings over the settings context. Its behaviour comes entirely from
 * EntityDbRepository, which receives the context; the constructor also stores its own reference.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Data.Repositories
{
    public class CustomerSettingsRepository : EntityDbRepository<CustomerSettings>, ICustomerSettingsRepository
    {
        private readonly System.Data.Entity.DbContext _context;
        public CustomerSettingsRepository(SettingsDbContext context): base(context)
        {
            _context = context;
        }
    }
}
