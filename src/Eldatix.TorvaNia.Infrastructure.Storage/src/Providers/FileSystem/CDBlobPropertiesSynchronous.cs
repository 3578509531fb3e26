/*
 * Derives blob properties from a file on every read. Length and last write time are refreshed from
 * disk, and the content type is fixed. The ETag is built from the path and the last write time, so
 * any write that changes the timestamp also changes the ETag.
 */
using System;
using System.Text;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  internal sealed class CDBlobPropertiesSynchronous : ICDBlobProperties {
    private readonly IFileReference _blobFileReference;

    public CDBlobPropertiesSynchronous(IFileReference blobFileReference) {
      _blobFileReference = blobFileReference;
    }

    /// <summary>
    /// These four properties have no setter or initializer, so they always return null.
    /// </summary>
    public string CacheControl { get; }

    public string ContentDisposition { get; }

    public string ContentEncoding { get; }

    public string ContentLanguage { get; }

    public string ContentType {
      get { return "application/octet-stream"; }
    }

    public string ETag {
      get {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}{1}", _blobFileReference.FullName, LastModified?.UtcTicks)));
      }
    }

    public DateTimeOffset? LastModified {
      get { return Refresh().LastWriteTimeUtc; }
    }

    public long ContentLength {
      get { return Refresh().Length; }
    }

    private IFileReference Refresh() {
      _blobFileReference.Refresh();
      return _blobFileReference;
    }
  }
}
