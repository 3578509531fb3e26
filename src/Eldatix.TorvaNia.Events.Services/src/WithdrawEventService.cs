using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;

namespace Eldatix.TorvaNia.Events.Services
{
    internal class WithdrawEventService : EventService<WithdrawEvent>, IWithdrawEventService
    {
        public WithdrawEventService(IWithdrawEventRepository repository) : base(repository)
        {
        }
    }
}
