using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The documents of items and other entities.
    /// </summary>
    public interface IDocumentService : IEntityService<Document>, IManyEntitiesService<Document>
    {
    }
}
