/*
 * Limits grid layout settings to the current user and gives new ones a GUID id when none is
 * supplied.
 */
namespace Eldatix.TorvaNia.Settings.Services
{
    using System;
    using System.Threading;
    using System.Linq;
    using Infrastructure.Data;
    using Contracts;
    using TorvaNia.Domain.Services;
    using Domain.Model;
    using TorvaNia.Security;

    public class GridSettingsService : EntityService<GridSettings>, IGridSettingsService
    {
        public GridSettingsService(IGridSettingsRepository repository, ObjectCopier copier) : base(repository, copier)
        {
        }

        public override IQueryable<GridSettings> Get()
        {
            // Every query through this service is filtered to rows whose CreatedBy matches the
            // current thread principal's user name.
            string userName = Thread.CurrentPrincipal.GetUserName();
            return base.Get().Where(x => x.CreatedBy == userName);
        }

        public override void Add(GridSettings item)
        {
            // An id supplied by the caller is kept; only a null or empty id is replaced with a new
            // GUID string.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            base.Add(item);
        }
    }
}
