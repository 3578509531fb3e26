using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService
        : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
    }
}
