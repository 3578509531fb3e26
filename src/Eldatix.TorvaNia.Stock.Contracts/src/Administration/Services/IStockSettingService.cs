/*
 * Reads and replaces two setting groups, one for stock administration and one for stock daily use,
 * each through a get and an update method.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IStockSettingService
    {
        StockAdministrationSettingGroup GetStockAdministrationSettingGroup();

        void UpdateStockAdministrationSettingGroup(StockAdministrationSettingGroup settingGroup);

        StockDailyUseSettingGroup GetStockDailyUseSettingGroup();

        void UpdateStockDailyUseSettingGroup(StockDailyUseSettingGroup settingGroup);
    }
}
