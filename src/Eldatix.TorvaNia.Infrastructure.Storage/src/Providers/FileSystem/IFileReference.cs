using System;
using System.Collections.Generic;
using System.IO;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  /// <summary>
  /// A file of the file-system storage (implemented by RealFileReference).
  /// </summary>
  public interface IFileReference {
    string Name { get; }
    string FullName { get; }
    IDirectoryReference Directory { get; }
    DateTimeOffset? LastWriteTimeUtc { get; }
    long Length { get; }
    bool Exists { get; }
    void Delete();
    Stream OpenRead();
    Stream OpenWriteCreateNew();
    Stream OpenWriteAppend();
    void Refresh();
  }

  /// <summary>
  /// A directory of the file-system storage (implemented by RealDirectoryReference).
  /// </summary>
  public interface IDirectoryReference {
    string FullName { get; }
    string Name { get; }
    bool Exists { get; }
    IDirectoryReference ParentDirectory { get; }
    IFileReference GetSubFile(string subPath);
    IDirectoryReference GetSubDirectory(string subPath);
    IEnumerable<IDirectoryReference> EnumerateDirectories();
    IEnumerable<IFileReference> EnumerateFiles(bool flat);
    void Create();
    void Delete();
    void Delete(bool recursive);
    void Refresh();
  }
}
