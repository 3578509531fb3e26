/*
 * Defines a storage client that downloads a named file from a container as a stream and lists a
 * container's file names; the shorter Download overload passes blockBlob as false.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
	public interface IStorageClient
	{
		Task<Stream> Download(string fileName, string containerName, CancellationToken cancellationToken = default) => Download(fileName, containerName, false, cancellationToken);
		Task<Stream> Download(string fileName, string containerName, bool blockBlob, CancellationToken cancellationToken = default);
		Task<string[]> List(string containerName, CancellationToken cancellationToken);
	}
}
