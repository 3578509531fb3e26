using System.Linq;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    /// <summary>
    /// Read-only OData set of the daily-use user groups, straight from their repository (no
    /// service holds them).
    /// </summary>
    public class UserGroupViewsController : ODataControllerEx
    {
        private readonly IUserGroupRepository _repository;

        public UserGroupViewsController(IUserGroupRepository repository)
        {
            _repository = repository;
        }

        [EnableQuery]
        public IQueryable<UserGroupView> Get()
        {
            return _repository.Get();
        }
    }
}
