/*
 * Base for installer metadata services, where subclasses supply add, delete and get. The shared
 * helper downloads an installer blob to a temporary file, reads that file's version resource, and
 * builds metadata from the given file name, that version and the current time. It logs the start,
 * success and failure of each attempt.
 */
namespace Eldatix.AP.Store.Module.Metadata
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using CD.Storage.Blob;
    using Logging;

    internal abstract class InstallerMetadataServiceBase : IInstallerMetadataService
    {
        public abstract Task AddInstallerMetadataAsync(string originalFileName, CancellationToken cancellationToken);
        public abstract Task DeleteInstallerMetadataAsync(CancellationToken cancellationToken);
        public abstract Task<IInstallerMetadata> GetInstallerMetadataAsync(CancellationToken cancellationToken);

        protected async Task<IInstallerMetadata> CreateMetadataAsync(ICDBlob installerBlob, string installerFileName, CancellationToken cancellationToken)
        {
            APStoreModuleEventSource.Log.Informational($"{installerBlob.Name} - adding installer metadata...");
            await installerBlob.FetchAttributesAsync(null, cancellationToken);

            // GetTempFileName already creates an empty file on disk, and the finally block deletes
            // it whether creation succeeds or throws.
            var installerTempFile = Path.GetTempFileName();
            try
            {
                using (var installerStream = await installerBlob.OpenReadAsync(null, cancellationToken))
                using (var fileStream = File.OpenWrite(installerTempFile))
                {
                    // The whole blob is copied to disk because FileVersionInfo reads from a file
                    // path, not from a stream.
                    installerStream.CopyTo(fileStream);
                }
                
                // FileVersion is null when the file has no version resource, and that null is
                // passed to the factory as is.
                var installerFileVersionInfo = FileVersionInfo.GetVersionInfo(installerTempFile);
                var installer = InstallerMetadataFactory.Default.Create(installerFileName, installerFileVersionInfo.FileVersion, DateTimeOffset.Now);

                APStoreModuleEventSource.Log.Informational($"{installerBlob.Name} - installer metadata created.");
                return installer;
            }
            catch (Exception ex)
            {
                APStoreModuleEventSource.Log.Error($"{installerBlob.Name} - installer metadata creation error. {ex}");
                // The bare throw keeps the original stack trace, and the temporary file is still
                // removed by the finally block.
                throw;
            }
            finally
            {
                File.Delete(installerTempFile);
            }
        }
    }
}
