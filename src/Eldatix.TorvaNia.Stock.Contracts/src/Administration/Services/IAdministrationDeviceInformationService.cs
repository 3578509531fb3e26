using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
	public interface IAdministrationDeviceInformationService : IDeviceInformationService
	{
		bool Undelete(DeviceInformation entity);
	}
}
