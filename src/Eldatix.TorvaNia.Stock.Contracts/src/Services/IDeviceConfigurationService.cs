namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	/// <summary>
	/// One rescan per kind of storage device. Lantario takes file lines and a module selection, the
	/// others a single configuration string.
	/// </summary>
	public interface IDeviceConfigurationService
	{
		bool RescanLantario(
			string storageDeviceId,
			string[] configurationFileLines,
			string[] selectedModules
		);

		bool RescanAutoCribAutoLockerFX(
			string storageDeviceId,
			string configuration
		);

		/// <summary>
		/// Lets callers test for changes before calling the matching rescan.
		/// </summary>
		bool HasLista2023ConfigurationChanges(
			string storageDeviceId,
			string configuration
		);

		bool RescanLista2023(
			string storageDeviceId,
			string configuration
		);

		bool HasSignifiToolboxConfigurationChanges(
			string storageDeviceId,
			string configuration
		);

		bool RescanSignifiToolbox(
			string storageDeviceId,
			string configuration
		);

		bool HasAhnoSmartLockConfigurationChanges(
			string storageDeviceId,
			string configuration
		);

		bool RescanAhnoSmartLock(
			string storageDeviceId,
			string configuration
		);
	}
}
