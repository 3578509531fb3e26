/*
 * Entity service for device information, adding AddOrUpdate and Remove calls that each return a
 * bool.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Administration;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IDeviceInformationService
		: IEntityService<DeviceInformation>
	{
		bool AddOrUpdate(DeviceInformation item);

		bool Remove(DeviceInformation item);
	}
}
