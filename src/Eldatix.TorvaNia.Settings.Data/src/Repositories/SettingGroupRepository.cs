/*
 * Read-only repository for setting groups that adds nothing to ReadOnlyDbRepository;
 * SettingValueRepository uses it to look up group internal ids.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Data.Repositories
{
    public class SettingGroupRepository : ReadOnlyDbRepository<SettingGroup>, ISettingGroupRepository
    {
        public SettingGroupRepository(SettingsDbContext context) : base(context)
        {
        }
    }
}
