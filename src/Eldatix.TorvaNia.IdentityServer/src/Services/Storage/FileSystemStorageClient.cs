/*
 * Implements the same storage contract over the local file system. A container is a subdirectory
 * of the base path, and a file name is a path inside it.
 */
#nullable enable

using System;
using System.Threading;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services.Storage;

internal sealed class FileSystemStorageClient : IStorageClient
{
    private readonly string _basePath;

    public FileSystemStorageClient(string basePath)
    {
        _basePath = basePath ?? throw new ArgumentNullException(nameof(basePath));
    }

    public Task<Stream> Download(string fileName, string containerName, bool blockBlob = true, CancellationToken cancellationToken = default)
    {
        var filePath = Path.Combine(_basePath, containerName, fileName);

        // The file stream is returned open and the caller must dispose it. FileShare.ReadWrite
        // lets other processes keep writing to the file. A missing file throws from File.Open
        // before any task is returned.
        return Task.FromResult((Stream)File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
    }

    public Task<string[]> List(string containerName, CancellationToken cancellationToken)
    {
        var containerPath = Path.Combine(_basePath, containerName);

        // A missing container yields an empty array. Otherwise only files directly in the
        // directory are listed, with the container path removed, so base/certs/a.pfx becomes
        // a.pfx.
        if (Path.Exists(containerPath))
        {
            return Task.FromResult(Directory.GetFiles(containerPath).Select(x => x.Replace(containerPath, string.Empty).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/')).ToArray());
        }

        return Task.FromResult(Array.Empty<string>());
    }
}
