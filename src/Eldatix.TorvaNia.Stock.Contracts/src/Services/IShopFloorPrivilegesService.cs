using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IShopFloorPrivilegesService
	{
		/// <summary>
		/// The privileges of the user, else those of the user's group.
		/// </summary>
		ShopFloorPrivileges Get(string userName, string userGroup);
	}
}
