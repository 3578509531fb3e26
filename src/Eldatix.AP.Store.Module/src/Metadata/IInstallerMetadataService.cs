/*
 * Contract for one installer metadata entry: read it, add it from an original file name, or delete
 * it. No method takes an identifier.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.AP.Store.Module.Contracts;

namespace Eldatix.AP.Store.Module.Metadata
{
    public interface IInstallerMetadataService
    {
        Task<IInstallerMetadata> GetInstallerMetadataAsync(CancellationToken cancellationToken);
        Task AddInstallerMetadataAsync(string originalFileName, CancellationToken cancellationToken);
        Task DeleteInstallerMetadataAsync(CancellationToken cancellationToken);
    }
}
