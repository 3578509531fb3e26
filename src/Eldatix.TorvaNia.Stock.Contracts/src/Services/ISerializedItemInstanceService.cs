using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The serialized instances of the items.
    /// </summary>
    public interface ISerializedItemInstanceService : IEntityService<SerializedItemInstance>
    {
    }
}
