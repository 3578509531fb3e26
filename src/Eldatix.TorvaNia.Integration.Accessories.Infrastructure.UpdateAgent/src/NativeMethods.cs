using System;
using System.Runtime.InteropServices;

namespace Eldatix.TorvaNia.Integration.Accessories.Infrastructure.UpdateAgent
{
    /// <summary>
    /// The shell link COM class and the two of its interfaces the shortcut helper uses to mark a
    /// link "run as administrator" (Windows shell, shell32).
    /// </summary>
    internal static class NativeMethods
    {
        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        internal class ShellLink
        {
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("0000010b-0000-0000-C000-000000000046")]
        internal interface IPersistFile
        {
            void GetClassID(out Guid pClassID);

            [PreserveSig]
            int IsDirty();

            void Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, uint dwMode);

            void Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [MarshalAs(UnmanagedType.Bool)] bool fRemember);

            void SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);

            void GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName);
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("45e2b4ae-b1c3-11d0-b92f-00a0c90312e1")]
        internal interface IShellLinkDataList
        {
            void AddDataBlock(IntPtr pDataBlock);

            void CopyDataBlock(uint dwSig, out IntPtr ppDataBlock);

            void RemoveDataBlock(uint dwSig);

            void GetFlags(out uint pdwFlags);

            void SetFlags(uint dwFlags);
        }
    }
}
