using System;
using System.IO;
using System.Runtime.InteropServices;
using Eldatix.CD.Storage;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  /// <summary>
  /// Stream that wraps a temp file containing a new version
  /// of the destination file, and replaces in on Close.
  /// 
  /// If the stream is not closed properly, nothing is modified,
  /// but a temp file might still be leaked.
  /// </summary>
  internal sealed class ReplaceFileOnCloseStream : DelegatingStream {
    private readonly FileInfo _destinationFile;
    private readonly FileInfo _tempFile;

    private bool _closed;

    private ReplaceFileOnCloseStream(Stream tempStream, FileInfo tempFile, FileInfo destinationFile) 
    : base(tempStream) {
      if (tempFile == null) {
        throw new ArgumentNullException("tempFile");
      }
      if (destinationFile == null) {
        throw new ArgumentNullException("destinationFile");
      }
      
      _tempFile = tempFile;
      _destinationFile = destinationFile;
    }

    public override void Close() {
      // The temp stream must be closed before ReplaceFile can move the file.
      base.Close();
      // Close can run again through Dispose, but the replace happens only once.
      if (_closed) return;
      _closed = true;

      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        // kernel32 is absent on Unix (Mono); File.Replace makes the same swap there.
        try {
          File.Replace(_tempFile.FullName, _destinationFile.FullName, null, true);
        } catch {
          try {
            _tempFile.Delete();
          } catch { }
          throw;
        }
        return;
      }

      bool ok = NativeMethods.ReplaceFile(
        _destinationFile.FullName,
        _tempFile.FullName,
        null,
        NativeMethods.ReplaceFileFlags.IgnoreMergeErrors | NativeMethods.ReplaceFileFlags.IgnoreAclErrors,
        IntPtr.Zero, IntPtr.Zero);

      if (ok) return;

      // The Win32 error is read before the delete below can overwrite it.
      var ex = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
      try {
        _tempFile.Delete();
      } catch { }
      throw ex;
    }

    public static Stream Create(FileInfo destinationFile) {
      if(destinationFile == null) {
        throw new ArgumentNullException("destinationFile");
      }

      // Creates the blob's parent folders if they are missing.
      Directory.CreateDirectory(destinationFile.DirectoryName);

      try {
        // When no file exists yet, it is written directly without a temp file.
        return new FileStream(destinationFile.FullName, FileMode.CreateNew);
      }
      catch(IOException) {
        //  exists, use temp file
      }
      
      // Keeping the temp file in the same folder keeps the replace on one volume: "a\r.csv" gives
      // "a\r.<32 hex digits>.csv".
      var tempFilePath = Path.ChangeExtension(destinationFile.FullName, Guid.NewGuid().ToString("N") + destinationFile.Extension);

      return new ReplaceFileOnCloseStream(
        new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None),
        new FileInfo(tempFilePath),
        destinationFile            
      );
    }
  }
}
