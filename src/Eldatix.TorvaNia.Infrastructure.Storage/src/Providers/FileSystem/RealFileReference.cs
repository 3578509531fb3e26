/*
 * Implements IFileReference over FileInfo, whose cached state is refreshed on demand. It supplies
 * the three stream modes the blob layer uses: shared read, create-or-replace and exclusive append.
 */
using System;
using System.IO;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  internal sealed class RealFileReference : IFileReference {
    private readonly FileInfo _fileInfo;

    public RealFileReference(string fullPath) {
      if (fullPath == null) {
        throw new ArgumentNullException("fullPath");
      }

      _fileInfo = new FileInfo(fullPath);
    }

    public string Name {
      get { return _fileInfo.Name; }
    }

    public string FullName {
      get { return _fileInfo.FullName; }
    }

    public IDirectoryReference Directory {
      get {
        if(_fileInfo.Directory == null) {
          return null;
        }
        return new RealDirectoryReference(_fileInfo.Directory.FullName);
      }
    }

    public DateTimeOffset? LastWriteTimeUtc {
      get { return _fileInfo.LastWriteTimeUtc; }
    }

    public long Length {
      get { return _fileInfo.Length; }
    }

    public bool Exists {
      get { return _fileInfo.Exists; }
    }


    public void Delete() {
      _fileInfo.Delete();
    }

    public Stream OpenRead() {
      // Sharing Read and Delete lets other readers open the file, and lets it be deleted or
      // renamed while this stream is open.
      return _fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
    }

    public Stream OpenWriteCreateNew() {
      // Writes directly when no file exists. Otherwise it writes a temporary file that replaces
      // the target when the stream is closed.
      return ReplaceFileOnCloseStream.Create(_fileInfo);
    }

    public Stream OpenWriteAppend() {
      // FileMode.Append creates the file if it is missing and positions the stream at its end.
      // FileShare.None keeps other writers and readers out until the stream is disposed.
      return new FileStream(FullName, FileMode.Append, FileAccess.Write, FileShare.None);
    }

    public void Refresh() {
      _fileInfo.Refresh();
    }
  }
}
