using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IServiceListService
		: IEntityService<ServiceList>
	{
	}
}
