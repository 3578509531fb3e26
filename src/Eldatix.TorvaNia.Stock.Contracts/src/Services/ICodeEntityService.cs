using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The codes (barcodes and others) attached to entities.
    /// </summary>
    public interface ICodeEntityService : IEntityService<CodeEntity>
    {
    }
}
