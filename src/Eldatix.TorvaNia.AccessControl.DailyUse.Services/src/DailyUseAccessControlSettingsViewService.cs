/*
 * Reads the daily-use access control settings view from its repository by reducing the
 * repository's query to one record.
 */
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public sealed class DailyUseAccessControlSettingsViewService : IDailyUseAccessControlSettingsViewService
    {
        #region Fields

        private readonly ISettingsViewRepository _repository;

        #endregion

        #region Constructors

        public DailyUseAccessControlSettingsViewService(ISettingsViewRepository repository)
        {
            _repository = repository;
        }

        #endregion

        #region IDailyUseAccessControlSettingsViewService Members

        public SettingsView Get()
        {
            // SingleOrDefault gives the type's default when the query yields no rows and throws
            // InvalidOperationException when it yields more than one, so at most one settings row
            // may exist.
            return _repository.Get().SingleOrDefault();
        }

        #endregion
    }
}
