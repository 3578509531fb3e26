using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    /// <summary>
    /// The documents shown on the shop floor.
    /// </summary>
    public interface IDailyUseDocumentService : IReadOnlyService<Document>
    {
    }
}
