/*
 * Deletes every WinINet URL cache group, then removes cached entries whose local file name
 * contains one of a fixed set of name fragments. Entries are walked with the FindFirst/FindNext
 * cache entry calls into one unmanaged buffer, which is grown when the API reports it too small.
 * Exceptions raised inside ClearCache are logged rather than passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Native
{
    public class InetCache
    {
        #region Member variables

        /// <summary>
        /// An entry is deleted when its local file name contains any of these fragments; the match
        /// is case-sensitive.
        /// </summary>
        private static List<string> cacheItems = new List<string>()
        {
            "MitedorTorvaNiaIcon",
            "DravedorTorvaNiaIcon",
            "valvilia_mypages_icons",
            "ValviliaTorvaNiaIcon",
            "ZalviviaTorvaNiaIcon"
        };

        /// <summary>
        /// Both fields sit at offset 0 to mirror a native union, so either name reads the same four
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct ExemptDeltaOrReserverd
        {
            [FieldOffset(0)]public uint dwReserved;
            [FieldOffset(0)]public uint dwExemptDelta;
        }

        /// <summary>
        /// Sequential layout matching the ANSI cache entry structure, so PtrToStructure can read
        /// what the A-suffixed calls write into the buffer. The name fields are raw pointers, which
        /// are read with PtrToStringAnsi.
        /// </summary>
        private struct INTERNET_CACHE_ENTRY_INFOA
        {
            public uint dwStructSize;
            public IntPtr lpszSourceUrlName;
            public IntPtr lpszLocalFileName;
            public uint CacheEntryType;
            public uint dwUseCount;
            public uint dwHitRate;
            public uint dwSizeLow;
            public uint dwSizeHigh;

            [Obsolete]
            public FILETIME LastModifiedTime;
            [Obsolete]
            public FILETIME ExpireTime;
            [Obsolete]
            public FILETIME LastAccessTime;
            [Obsolete]
            public FILETIME LastSyncTime;

            public IntPtr lpHeaderInfo;
            public uint dwHeaderInfoSize;
            public IntPtr lpszFileExtension;
            public ExemptDeltaOrReserverd dwExemptDeltaOrReserved;
        }

        #endregion

        #region dllimport

        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = CharSet.Auto,
            EntryPoint = "FindFirstUrlCacheGroup",
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr FindFirstUrlCacheGroup(
            int dwFlags,
            int dwFilter,
            IntPtr lpSearchCondition,
            int dwSearchCondition,
            ref long lpGroupId,
            IntPtr lpReserved);

        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = CharSet.Auto,
            EntryPoint = "FindNextUrlCacheGroup",
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool FindNextUrlCacheGroup(
            IntPtr hFind,
            ref long lpGroupId,
            IntPtr lpReserved);

        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = CharSet.Auto,
            EntryPoint = "DeleteUrlCacheGroup",
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool DeleteUrlCacheGroup(
            long GroupId,
            int dwFlags,    // must be 0
            IntPtr lpReserved    // must be 0
        );

        /// <summary>
        /// Bound explicitly to the ANSI entry point, which is why the local file name is read as an
        /// ANSI string below.
        /// </summary>
        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            EntryPoint = "FindFirstUrlCacheEntryA",
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr FindFirstUrlCacheEntry(
            [MarshalAs(UnmanagedType.LPTStr)] string
                lpszUrlSearchPattern,
            IntPtr lpFirstCacheEntryInfo,
            ref int lpdwFirstCacheEntryInfoBufferSize);

        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            EntryPoint = "FindNextUrlCacheEntryA",
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool FindNextUrlCacheEntry(
            IntPtr hFind,
            IntPtr lpNextCacheEntryInfo,
            ref int lpdwNextCacheEntryInfoBufferSize);

        [DllImport(@"wininet",
            SetLastError = true,
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            EntryPoint = "DeleteUrlCacheEntryA",
            CallingConvention = CallingConvention.StdCall)]
        private static extern bool DeleteUrlCacheEntry(
                IntPtr lpszUrlName);
        #endregion

        public static void ClearCache()
        {
            try
            {

                long groupId = 0;

                // Runs an unfiltered search. groupId receives the first group's id, and the handle
                // is used to fetch the remaining groups.
                IntPtr hFind = FindFirstUrlCacheGroup(0, 0, IntPtr.Zero, 0, ref groupId, IntPtr.Zero);

                if (hFind != IntPtr.Zero)
                {
                    // The do/while deletes the group already found before asking for the next one,
                    // and stops when FindNextUrlCacheGroup returns false.
                    do
                    {
                        DeleteUrlCacheGroup(groupId, 2, IntPtr.Zero);
                    }
                    while (FindNextUrlCacheGroup(hFind, ref groupId, IntPtr.Zero));
                }

                int cacheEntryInfoBufferSizeInitial = 0;
                // Probe call with no buffer: it fails and writes the size the first entry needs
                // into cacheEntryInfoBufferSizeInitial.
                FindFirstUrlCacheEntry(null, IntPtr.Zero, ref cacheEntryInfoBufferSizeInitial);
                // Any other error, such as an empty cache, skips allocation and the entire entry
                // walk.
                if (Marshal.GetLastWin32Error() == 122) //ERROR_INSUFFICIENT_BUFFER - 122
                {
                    // cacheEntryInfoBufferSize tracks the allocated size, while
                    // cacheEntryInfoBufferSizeInitial is the in/out size argument that each API
                    // call overwrites.
                    int cacheEntryInfoBufferSize = cacheEntryInfoBufferSizeInitial;
                    IntPtr cacheEntryInfoBuffer = Marshal.AllocHGlobal(cacheEntryInfoBufferSize);
                    var hCacheEntry = FindFirstUrlCacheEntry(null, cacheEntryInfoBuffer, ref cacheEntryInfoBufferSizeInitial);
                    if (hCacheEntry != IntPtr.Zero)
                    {
                        for (; ; )
                        {
                            INTERNET_CACHE_ENTRY_INFOA internetCacheEntry =
                                (INTERNET_CACHE_ENTRY_INFOA)Marshal.PtrToStructure(cacheEntryInfoBuffer, typeof(INTERNET_CACHE_ENTRY_INFOA));

                            var fileName = Marshal.PtrToStringAnsi(internetCacheEntry.lpszLocalFileName);

                            // Entries with a null or empty local file name are skipped before
                            // matching.
                            if (!string.IsNullOrEmpty(fileName) && cacheItems.Any(x => fileName.Contains(x)))
                            {
                                // Restores the in/out size to the allocated buffer size before
                                // FindNext is called.
                                cacheEntryInfoBufferSizeInitial = cacheEntryInfoBufferSize;
                                // Deletes by source URL. The pointer is read from the current
                                // buffer contents, and the deletion runs before FindNext
                                // overwrites that buffer.
                                DeleteUrlCacheEntry(internetCacheEntry.lpszSourceUrlName);
                            }

                            bool next = FindNextUrlCacheEntry(hCacheEntry, cacheEntryInfoBuffer, ref cacheEntryInfoBufferSizeInitial);
                            // On error 122 the in/out argument now holds the size the next entry
                            // needs. The buffer is grown to that size, e.g. from 600 to 900 bytes,
                            // and the same call is retried once.
                            if (!next && (Marshal.GetLastWin32Error() == 122))
                            {
                                // buffer needed
                                cacheEntryInfoBufferSize = cacheEntryInfoBufferSizeInitial;
                                cacheEntryInfoBuffer = Marshal.ReAllocHGlobal(cacheEntryInfoBuffer, (IntPtr)cacheEntryInfoBufferSize);
                                next = FindNextUrlCacheEntry(hCacheEntry, cacheEntryInfoBuffer, ref cacheEntryInfoBufferSizeInitial);
                            }
                            // Any other failure, including reaching the end of the cache, ends the
                            // walk.
                            if (!next)
                                break;

                        }
                    }
                    // Freed once after the loop. ReAllocHGlobal may have moved the block, so the
                    // latest pointer is the one freed.
                    Marshal.FreeHGlobal(cacheEntryInfoBuffer);
                }

            }
            catch (Exception ex)
            {
                ShellEventSource.Log.Failure(ex);
            }
        }

    }
}
