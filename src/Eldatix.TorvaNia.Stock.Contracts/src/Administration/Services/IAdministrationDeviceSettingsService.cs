using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
	public interface IAdministrationDeviceSettingsService : IDeviceSettingsService
	{
		bool Undelete(DeviceSettings entity);
	}
}
