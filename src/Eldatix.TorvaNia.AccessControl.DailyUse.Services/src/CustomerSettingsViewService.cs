/*
 * Exposes customer settings views as a read-only query by passing the repository's queryable
 * straight through, leaving filtering and execution to the caller.
 */
using System.Linq;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services
{
    public class CustomerSettingsViewService : IReadOnlyService<CustomerSettingsView>
    {
        private readonly ICustomerSettingsViewRepository _repository;

        public CustomerSettingsViewService(ICustomerSettingsViewRepository customerSettingsViewRepository)
        {
            _repository = customerSettingsViewRepository;
        }

        /// <summary>
        /// Adds no filter or ordering of its own.
        /// </summary>
        public IQueryable<CustomerSettingsView> Get()
        {
            return _repository.Get();
        }
    }
}
