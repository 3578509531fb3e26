/*
 * Exposes a single Azure append blob through ICDBlob. Each operation forwards to the wrapped
 * CloudAppendBlob and converts an optional CDAccessCondition to its Azure form. It passes null
 * request options and operation context, so SDK defaults apply. Faults are routed through
 * ToCDStorageException, so callers catch the same storage exception type the file-system provider
 * throws.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.Azure {
  public sealed class CDBlobAzure : ICDBlob {
    private readonly CloudAppendBlob _cloudAppendBlob;

    public CDBlobAzure(CloudAppendBlob cloudAppendBlob) {
      _cloudAppendBlob = cloudAppendBlob;
    }

    public string Name {
      get { return _cloudAppendBlob.Name; }
    }

    public CDBlobType BlobType {
      get { return CDBlobType.AppendBlob; }
    }

    /// <summary>
    /// A new wrapper is created on every read over the SDK's property bag. Its values are only as
    /// current as the last call that populated them, such as FetchAttributesAsync.
    /// </summary>
    public ICDBlobProperties Properties {
      get { return new BlobPropertiesAzure(_cloudAppendBlob.Properties); }
    }

    public Task FetchAttributesAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      return _cloudAppendBlob.FetchAttributesAsync(accessCondition != null
        ? accessCondition.ToAzure()
        : null, null, null, cancellationToken).ToCDStorageException();
    }

    public Task<bool> ExistsAsync(CancellationToken cancellationToken) {
      return _cloudAppendBlob.ExistsAsync(cancellationToken).ToCDStorageException();
    }

    public Task DeleteAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      // DeleteSnapshotsOption.None requests deletion of the blob alone, without any of its
      // snapshots.
      return _cloudAppendBlob.DeleteAsync(Microsoft.WindowsAzure.Storage.Blob.DeleteSnapshotsOption.None,
        accessCondition != null ? accessCondition.ToAzure() : null,
        null,
        null,
        cancellationToken).ToCDStorageException();
    }

    public Task<bool> DeleteIfExistsAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      return _cloudAppendBlob.DeleteIfExistsAsync(Microsoft.WindowsAzure.Storage.Blob.DeleteSnapshotsOption.None,
        accessCondition != null ? accessCondition.ToAzure() : null,
        null,
        null,
        cancellationToken).ToCDStorageException();
    }

    public async Task<Stream> OpenReadAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      return await _cloudAppendBlob.OpenReadAsync(accessCondition != null ? accessCondition.ToAzure() : null,
        null,
        null,
        cancellationToken).ToCDStorageException();
    }

    public async Task<Stream> OpenWriteAsync(bool createNew, CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      // createNew selects between starting a fresh append blob and writing to the existing one.
      // The optional access condition is how callers guard either case against concurrent changes.
      return await _cloudAppendBlob.OpenWriteAsync(createNew,
        accessCondition != null ? accessCondition.ToAzure() : null,
        null,
        null,
        cancellationToken).ToCDStorageException();
    }
  }
}
