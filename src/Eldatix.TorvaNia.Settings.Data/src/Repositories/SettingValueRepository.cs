/*
 * Change-tracking repository for setting values. Before handing each value to the base id update,
 * it resolves the value's group foreign key from its public group Id.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;
using System.Linq;

namespace Eldatix.TorvaNia.Settings.Data.Repositories
{
    public class SettingValueRepository : ChangeTrackingEntityDbRepository<SettingValue>, ISettingValueRepository
    {
        private readonly ISettingGroupRepository _settingGroupRepository;
        
        public SettingValueRepository(SettingsDbContext context, ISettingGroupRepository settingGroupRepository) : base(context)
        {
            _settingGroupRepository = settingGroupRepository;
        }

        protected override void UpdateInternalIds(SettingValue item)
        {
            // A positive internal id is kept as is. Otherwise, 0 becomes the InternalId of the
            // group matching SettingGroupId, or stays 0 if no group matches; SingleOrDefault
            // throws if two groups match.
            item.SettingGroupInternalId = item.SettingGroupInternalId > 0 ?
                item.SettingGroupInternalId :
                _settingGroupRepository.Get().Where(x => x.Id == item.SettingGroupId).Select(x => x.InternalId).SingleOrDefault();

            base.UpdateInternalIds(item);
        }
    }
}
