/*
 * Exposes one file under a container directory as an append blob. Each operation refreshes the
 * cached file state and checks existence and the optional access condition. It then reads, writes
 * or deletes through IFileReference, wrapping any failure in a storage exception. After a delete,
 * and after a failed write, empty directories between the file and the container are removed, so
 * nested blob names leave no empty folders behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  public sealed class BlobSynchronous : ICDBlob {
    private readonly IFileReference _blob;
    /// <summary>
    /// Blob name with '/' separators, as passed in. It is used both for Name and for counting how
    /// many directory levels sit above the file.
    /// </summary>
    private readonly string _name;

    internal BlobSynchronous(IFileReference blob,
                              string name) {
      if (blob == null) {
        throw new ArgumentNullException("blob");
      }

      _blob = blob;
      _name = name;
      
      // Loads the current file state up front so that properties read later start from fresh
      // values.
      _blob.Refresh();
    }

    public string Name {
      get { return _name; }
    }

    public CDBlobType BlobType {
      get { return CDBlobType.AppendBlob; }
    }

    public ICDBlobProperties Properties {
      get { return new CDBlobPropertiesSynchronous(_blob); }
    }

    public Task FetchAttributesAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      return Task.CompletedTask;
    }

    public Task<bool> ExistsAsync(CancellationToken cancellationToken) {
      try {
        _blob.Refresh();
        return Task.FromResult<bool>(_blob.Exists);
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task DeleteAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      try {
        _blob.Refresh();
        if (!_blob.Exists) {
          throw CDStorageExceptions.BlobNotFound(_blob.FullName);
        }
        // Existence is checked before the condition, so a missing blob reports not found rather
        // than a failed condition.
        if (!CheckPreconditions(accessCondition)) {
          throw CDStorageExceptions.ConditionNotMetWrite();
        }
        _blob.Delete();
        DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());
        return Task.CompletedTask;
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task<bool> DeleteIfExistsAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      try {
        _blob.Refresh();
        // Here the condition is checked before existence, so a failed condition throws even when
        // the blob is absent.
        if (!CheckPreconditions(accessCondition)) {
          throw CDStorageExceptions.ConditionNotMetWrite();
        }

        if (_blob.Exists) {
          _blob.Delete();
          DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());
          return Task.FromResult<bool>(true);
        }
        return Task.FromResult<bool>(false);
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task<Stream> OpenReadAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      try {
        _blob.Refresh();
        if (!_blob.Exists) {
          throw CDStorageExceptions.BlobNotFound(_blob.FullName);
        }
        if (!CheckPreconditions(accessCondition)) {
          throw CDStorageExceptions.ConditionNotMetRead();
        }

        return Task.FromResult<Stream>(_blob.OpenRead());
      }
      catch (Exception ex) {
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    public Task<Stream> OpenWriteAsync(Boolean createNew, CDAccessCondition accessCondition, CancellationToken cancellationToken) {
      try {
        _blob.Refresh();

        if (!CheckPreconditions(accessCondition)) {
          throw CDStorageExceptions.ConditionNotMetWrite();
        }

        if (createNew) {
          // With createNew, the existence check below is skipped. A new file is written directly,
          // or an existing one is replaced when the stream closes.
          return Task.FromResult<Stream>(_blob.OpenWriteCreateNew());
        }
        if (!_blob.Exists) {
          throw CDStorageExceptions.BlobNotFound(Name);
        }

        return Task.FromResult<Stream>(_blob.OpenWriteAppend());
      }
      catch (Exception ex) {
        // A failed open may leave behind directories created for the new file, so empty ones are
        // pruned before rethrowing.
        DeleteEmptyAncestorDirectories(_blob.Directory, GetNestLevel());
        throw CDStorageExceptions.Wrap(ex);
      }
    }

    private bool CheckPreconditions(CDAccessCondition accessCondition) {
      if (accessCondition == null) {
        return true;
      }
      // The last write time is nullable, so each time comparison is false when either side is null
      // and an unset condition passes. If IfModifiedSinceTime equals the last write time, this
      // check fails.
      if (accessCondition.IfModifiedSinceTime >= _blob.LastWriteTimeUtc) {
        return false;
      }
      if (accessCondition.IfNotModifiedSinceTime < _blob.LastWriteTimeUtc) {
        return false;
      }
      // For IfMatch, "*" requires the file to exist; any other value must equal the ETag computed
      // from the path and the last write time.
      if (!string.IsNullOrEmpty(accessCondition.IfMatchETag)
        && (accessCondition.IfMatchETag == "*" ? !_blob.Exists : accessCondition.IfMatchETag != Properties.ETag)) {
        return false;
      }
      if (!string.IsNullOrEmpty(accessCondition.IfNoneMatchETag)) {
        if (accessCondition.IfNoneMatchETag == "*") {
          if (_blob.Exists) {
            return false;
          }
        }
        else if (accessCondition.IfNoneMatchETag == Properties.ETag) {
          return false;
        }
      }
      return true;
    }

    private void DeleteEmptyAncestorDirectories(IDirectoryReference directoryReference, int level) {
      try {
        // Level 0 is the container directory itself, which this walk never removes.
        if (level == 0) {
          return;
        }

        // Non-recursive Delete only removes an empty directory, hence the emptiness check. The
        // walk continues upward even when a level is not empty, and its parent is then non-empty
        // as well.
        if (!directoryReference.EnumerateDirectories().Any()
            && !directoryReference.EnumerateFiles(true).Any()) {
          directoryReference.Delete();
        }

        if (directoryReference.ParentDirectory != null) {
          // --level decrements before the call. For "a/b/c.txt" the level starts at 2, so
          // directories a\b and then a are tried, and the walk stops at the container.
          DeleteEmptyAncestorDirectories(directoryReference.ParentDirectory, --level);
        }
      }
      catch (DirectoryNotFoundException) {
        // In case two mishandled writes run simultaneously: the directory may have been deleted by a concurrent write. In that case, silently do nothing.
      }
      catch (IOException) {
      }
    }

    private int GetNestLevel() {
      // Counts the name's segments minus one, ignoring empty segments from leading, trailing or
      // doubled slashes. "x.txt" gives 0 and "a/b/c.txt" gives 2.
      return _name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length - 1;
    }
  }
}
