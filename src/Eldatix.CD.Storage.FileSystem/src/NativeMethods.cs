/*
 * P/Invoke binding to the Windows ReplaceFile function. SetLastError lets callers read its error
 * code.
 */
namespace Eldatix.CD.Storage
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        [DllImport("kernel32", EntryPoint = "ReplaceFile", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ReplaceFile(
            string lpReplacedFileName,
            string lpReplacementFileName,
            string lpBackupFileName,
            ReplaceFileFlags dwReplaceFlags,
            IntPtr lpExclude,
            IntPtr lpReserve);

        [Flags]
        public enum ReplaceFileFlags : uint
        {
            None = 0u,
            WriteThrough = 1u,
            IgnoreMergeErrors = 2u,
            IgnoreAclErrors = 4u,
        }
    }
}
