using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Eldatix.CD.Manager.Extensions
{
    public static class ProcessExtensions
    {
        private const uint TokenQuery = 0x0008;
        private const int TokenElevationType = 18;
        private const int TokenElevation = 20;
        private const int TokenElevationTypeFull = 2;
        private const int TokenElevationTypeLimited = 3;

        /// <summary>
        /// Reads the elevation of the process token: a full token is elevated, a limited (UAC split)
        /// token can be elevated, and a default token is elevated only when UAC is off for an
        /// administrator. On Unix the effective user root counts as elevated.
        /// </summary>
        public static ElevationStatus GetElevationStatus(this Process process)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return geteuid() == 0 ? ElevationStatus.Elevated : ElevationStatus.UnableToElevate;

            IntPtr token;
            if (!OpenProcessToken(process.Handle, TokenQuery, out token))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            try
            {
                int elevationType = GetTokenInformationInt32(token, TokenElevationType);
                if (elevationType == TokenElevationTypeFull)
                    return ElevationStatus.Elevated;
                if (elevationType == TokenElevationTypeLimited)
                    return ElevationStatus.NotElevated;

                return GetTokenInformationInt32(token, TokenElevation) != 0 ? ElevationStatus.Elevated : ElevationStatus.UnableToElevate;
            }
            finally
            {
                CloseHandle(token);
            }
        }

        private static int GetTokenInformationInt32(IntPtr token, int tokenInformationClass)
        {
            int size = Marshal.SizeOf(typeof(int));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                int returnLength;
                if (!GetTokenInformation(token, tokenInformationClass, buffer, size, out returnLength))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                return Marshal.ReadInt32(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("libc")]
        private static extern uint geteuid();
    }
}
