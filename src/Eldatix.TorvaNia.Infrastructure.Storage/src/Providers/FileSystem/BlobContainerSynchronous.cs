/*
 * Presents a directory on disk as a blob container, where each file beneath it is a blob named by
 * its relative path with '/' separators. Create and delete first check the refreshed Exists
 * property and then make a directory call, wrapping file-system errors into storage exceptions.
 * Listing sorts names case-insensitively, filters by prefix, resumes after the name carried in a
 * continuation token and caps each page at 2000. Paging is therefore correct only while names stay
 * stable between calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  public sealed class BlobContainerSynchronous : ICDBlobContainer {
    /// <summary>
    /// Native filenames in Windows always follow the rule
    /// that the case-insensitive version has to be unique.
    /// Represents this case insensitive behavior of filenames in Windows.
    /// </summary>
    private static readonly StringComparer FileNameComparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Native filenames in Windows always follow the rule
    /// that the case-insensitive version has to be unique.
    /// Represents this case insensitive behavior of filenames in Windows.
    /// </summary>
    private static readonly StringComparison FileNameComparison = StringComparison.OrdinalIgnoreCase;

    /// <summary>
    /// Directory whose full path is the prefix stripped from every file path to form blob names.
    /// </summary>
    private readonly IDirectoryReference _directoryReference;

    /// <summary>
    /// Upper bound on a listing page; any larger requested maxResults is reduced to this.
    /// </summary>
    private const int MaxResults = 2000;

    internal BlobContainerSynchronous(IDirectoryReference directoryReference) {
      if (directoryReference == null) {
        throw new ArgumentNullException("directoryReference");
      }
      _directoryReference = directoryReference;
    }


    public string Name {
      get { return _directoryReference.Name; }
    }

    public Task CreateAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken) {
      if (Exists) {
        throw CDStorageExceptions.ContainerAlreadyExists(Name);
      }

      try {
        _directoryReference.Create();
        return Task.CompletedTask;
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task<bool> CreateIfNotExistsAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken) {
      if (Exists) {
        return Task.FromResult<bool>(false);
      }
      
      try {
        _directoryReference.Create();
        return Task.FromResult<bool>(true);
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task DeleteAsync(CancellationToken cancellationToken) {
      if (!Exists) {
        throw CDStorageExceptions.ContainerNotFound(Name);
      }

      try {
        // Recursive delete removes every blob file and subdirectory together with the container
        // directory.
        _directoryReference.Delete(true);
        return Task.CompletedTask;
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken) {
      if (!Exists) {
        return Task.FromResult<bool>(false);
      }

      try {
        _directoryReference.Delete(true);
        return Task.FromResult<bool>(true);
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    /// <summary>
    /// Both outcomes come from the private Exists property, which refreshes the directory before
    /// reading its state.
    /// </summary>
    public Task<bool> ExistsAsync(CancellationToken cancellationToken) {
      if (!Exists) {
        return Task.FromResult<bool>(false);
      }
      return Task.FromResult<bool>(true);
    }

    public ICDBlob GetBlobReference(string blobName) {
      if (blobName == null) {
        throw new ArgumentNullException("blobName");
      }

      CDStorageNameValidator.ValidateBlobName(blobName);
      // Blob names use '/', but the path is built with '\\', so "logs/a.txt" maps to the file
      // logs\a.txt under the directory. The name as given is kept for the blob's Name.
      return new BlobSynchronous(_directoryReference.GetSubFile(blobName.Replace('/', '\\')), blobName);
    }

    public Task<CDResultSegment<ICDBlob>> ListBlobsSegmentedAsync(CDStorageContinuationToken continuationToken, Int32? maxResults, Boolean flat, String prefix, CancellationToken cancellationToken) {
      // Examples: null gives 2000, 50 gives 50 and 5000 gives 2000.
      maxResults = Math.Min(MaxResults, maxResults.GetValueOrDefault(MaxResults));
      try {
        // Refresh so the listing and its errors reflect the directory as it is now rather than the
        // state DirectoryInfo cached earlier.
        _directoryReference.Refresh();
        // Sorting uses the same case-insensitive comparer as the marker check below, which is what
        // makes resuming after a marker skip exactly the names already returned.
        var e = _directoryReference.EnumerateFiles(flat)
          .OrderBy(GetBlobName, FileNameComparer)
          .AsEnumerable();

        e = string.IsNullOrEmpty(prefix) ? e : e.Where(f => GetBlobName(f).StartsWith(prefix, FileNameComparison));

        if (continuationToken != null) {
          // Skips names that compare at or before the marker. With marker "b", the names "a" and
          // "B" are skipped and "c" is the first one returned.
          e = e.SkipWhile(IsNotAfterContinuationToken(continuationToken));
        }

        Boolean hasMorePages;
        CDStorageContinuationToken nextMarker = null;
        IFileReference[] files = e.TakeToArray(maxResults.Value, out hasMorePages);
        if (hasMorePages) {
          // The last returned name becomes the marker, because the next page starts strictly after
          // it.
          nextMarker = new CDStorageContinuationToken(GetBlobName(files.Last()));
        }
        return Task.FromResult(new CDResultSegment<ICDBlob>(
          files.Select(fi => new BlobSynchronous(fi, GetBlobName(fi)), cancellationToken),
          nextMarker
          ));
      }
      catch (Exception ex) {
        throw new CDStorageException(ex);
      }
    }

    private String GetBlobName(IFileReference blob) {
      // Removes the container path plus one separator, then turns '\\' into '/'. For container
      // C:\data\box and file C:\data\box\a\b.txt, this gives "a/b.txt".
      return blob.FullName.Remove(0, _directoryReference.FullName.Length + 1).Replace('\\', '/');
    }

    private Func<IFileReference, bool> IsNotAfterContinuationToken(CDStorageContinuationToken token) {
      if (token == null) {
        throw new ArgumentNullException("token");
      }

      return fi => FileNameComparer.Compare(GetBlobName(fi), token.NextMarker) <= 0;
    }

    private Boolean Exists {
      get {
        try {
          _directoryReference.Refresh();
          return _directoryReference.Exists;
        }
        catch (Exception ex) {
          throw CDStorageExceptions.Wrap(ex);
        }
      }
    }
  }
}
