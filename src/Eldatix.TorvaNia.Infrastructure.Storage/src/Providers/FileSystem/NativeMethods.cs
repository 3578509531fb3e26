using System;
using System.Runtime.InteropServices;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers.FileSystem {
  internal static class NativeMethods {
    /// <summary>
    /// Win32 ReplaceFile; false on failure, with the error readable through Marshal.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "ReplaceFile", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool ReplaceFile(
      string lpReplacedFileName,
      string lpReplacementFileName,
      string lpBackupFileName,
      ReplaceFileFlags dwReplaceFlags,
      IntPtr lpExclude,
      IntPtr lpReserve);

    [Flags]
    public enum ReplaceFileFlags : uint {
      None = 0u,
      WriteThrough = 1u,
      IgnoreMergeErrors = 2u,
      IgnoreAclErrors = 4u,
    }
  }
}
