using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public partial class DailyUseStockLocationService : StockLocationEntityService<DailyUseStockLocation>, IDailyUseStockLocationService
	{
	}
}
