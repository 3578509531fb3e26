using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
	public interface IAdministrationDeviceService : IDeviceService
	{
		bool Undelete(Device entity);
	}
}
