/*
 * Repository for GridSettings over the settings context. Its behaviour is inherited from
 * EntityDbRepository, which receives the context; the constructor also keeps a reference.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Data.Repositories
{
    public class GridSettingsRepository : EntityDbRepository<GridSettings>, IGridSettingsRepository
    {
        private readonly System.Data.Entity.DbContext _context;
        public GridSettingsRepository(SettingsDbContext context): base(context)
        {
            _context = context;
        }
    }
}
