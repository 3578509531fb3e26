/*
 * Implements IDirectoryReference on top of DirectoryInfo. Every path it yields, whether parent,
 * subdirectory, subfile or enumeration result, is turned into a new wrapper built from a full
 * path. DirectoryInfo caches state such as Exists until Refresh is called, which is why callers
 * refresh before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  internal sealed class RealDirectoryReference : IDirectoryReference {
    private readonly DirectoryInfo _directoryInfo;

    public RealDirectoryReference(string fullPath) {
      if (fullPath == null) {
        throw new ArgumentNullException("fullPath");
      }

      _directoryInfo = new DirectoryInfo(fullPath);
    }

    public string FullName {
      get { return _directoryInfo.FullName; }
    }

    public string Name {
      get { return _directoryInfo.Name; }
    }

    public bool Exists {
      get { return _directoryInfo.Exists; }
    }

    public IDirectoryReference ParentDirectory {
      get {
        // Parent is null at a root such as C:\, which ends the upward walk in callers.
        if (_directoryInfo.Parent == null) {
          return null;
        }

        return new RealDirectoryReference(_directoryInfo.Parent.FullName);
      }
    }

    public IFileReference GetSubFile(string subPath) {
      return new RealFileReference(Path.Combine(_directoryInfo.FullName, subPath));
    }

    public IDirectoryReference GetSubDirectory(string subPath) {
      return new RealDirectoryReference(Path.Combine(_directoryInfo.FullName, subPath));
    }


    public IEnumerable<IDirectoryReference> EnumerateDirectories() {
      return _directoryInfo.EnumerateDirectories().Select(i => new RealDirectoryReference(i.FullName));
    }

    public IEnumerable<IFileReference> EnumerateFiles(bool flat) {
      // With flat true, all subdirectories are searched, so a flat listing includes nested files;
      // with false, only the top level is searched.
      return _directoryInfo.EnumerateFiles("*.*", flat ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
        .Select(i => new RealFileReference(i.FullName));
    }

    public void Create() {
      _directoryInfo.Create();
    }

    public void Delete() {
      // This delete is non-recursive and throws IOException if the directory still holds entries.
      _directoryInfo.Delete();
    }

    public void Delete(bool recursive) {
      // With recursive true, all contents are removed as well.
      _directoryInfo.Delete(recursive);
    }

    public void Refresh() {
      _directoryInfo.Refresh();
    }
  }
}
