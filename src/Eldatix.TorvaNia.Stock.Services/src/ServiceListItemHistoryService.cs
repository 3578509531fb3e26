/*
 * Stores service list item history records through the generic entity service. Any record added
 * without an Id first gets one generated by the repository, and a record that already carries an
 * Id keeps it unchanged.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class ServiceListItemHistoryService : EntityService<ServiceListItemHistory>, IServiceListItemHistoryService
    {
        public ServiceListItemHistoryService(IServiceListItemHistoryRepository repository, ObjectCopier copier) 
            : base(repository, copier, null)
        {
        }

        public override void Add(ServiceListItemHistory item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }

            base.Add(item);
        }
    }
}
