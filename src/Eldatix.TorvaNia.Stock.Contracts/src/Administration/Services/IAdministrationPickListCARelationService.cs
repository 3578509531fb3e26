using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    /// <summary>
    /// The administration's pick-list cost-allocation relations.
    /// </summary>
    public interface IAdministrationPickListCARelationService : IPickListCARelationService
    {
    }
}
