/*
 * Checks whether the HTTP Server API holds a URL namespace reservation for an exact URL prefix.
 * QueryNamespaceReservation first initializes the API in configuration mode. It then copies a
 * query structure naming the prefix into unmanaged memory, issues the query without an output
 * buffer, and reads the answer from the status code alone. HttpTerminate runs in a finally block.
 * Unexpected codes become an HttpApiException that wraps an exception built from the HRESULT that
 * HResultFromWin32 derives. The nested NativeMethods class holds the P/Invoke signatures, and the
 * enums and structures laid out to match the native API.
 */
using System;
using System.Runtime.InteropServices;
using Eldatix.CD.Manager.Exceptions;

namespace Eldatix.CD.Manager.Helpers
{
    /// <summary>
    /// See https://msdn.microsoft.com/en-us/library/windows/desktop/cc307236.aspx
    /// </summary>
    static class HttpApiHelper
    {
        /// <summary>
        /// Returns true when a reservation exists for the given prefix, false when none does, and
        /// throws on any other status. The url string is sent unchanged, so it is matched by the
        /// native exact lookup as written.
        /// </summary>
        public static bool QueryNamespaceReservation(string url)
        {
            try
            {
                // Initializes only the configuration part of the API, which is all the query below
                // uses. The status comes back as a Win32 code, where 0 means success.
                var result = NativeMethods.HttpInitialize(NativeMethods.HTTPAPI_VERSION_1, (uint)NativeMethods.HTTP_INITIALIZE_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
                if (result != (uint)NativeMethods.HTTP_API_ErrorCode.NO_ERROR)
                {
                    throw new HttpApiException("Failed to query URL namespace reservation.", Marshal.GetExceptionForHR(HResultFromWin32(result)));
                }

                var key = new NativeMethods.HTTP_SERVICE_CONFIG_URLACL_KEY(url);
                var query = new NativeMethods.HTTP_SERVICE_CONFIG_URLACL_QUERY
                {
                    QueryDesc = NativeMethods.HTTP_SERVICE_CONFIG_QUERY_TYPE.HttpServiceConfigQueryExact,
                    KeyDesc =  key,
                    dwToken = 0
                };

                // The structure, including the pointer to the prefix string, is copied into
                // CoTaskMem memory so it can be passed as a raw pointer. Marshal.SizeOf includes
                // any padding between the enum, the key pointer and the token.
                var inputPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(NativeMethods.HTTP_SERVICE_CONFIG_URLACL_QUERY)));
                Marshal.StructureToPtr(query, inputPtr, false);

                // No output buffer is supplied (null pointer, length 0), so the call can only tell
                // whether the entry exists. An existing reservation therefore comes back as
                // ERROR_INSUFFICIENT_BUFFER instead of data, and returnLength is not read.
                result = NativeMethods.HttpQueryServiceConfiguration(IntPtr.Zero, NativeMethods.HTTP_SERVICE_CONFIG_ID.HttpServiceConfigUrlAclInfo, inputPtr, Marshal.SizeOf(query), IntPtr.Zero, 0, out var returnLength, IntPtr.Zero);

                switch (result)
                {
                    // Both success and "buffer too small" mean the reservation was found.
                    case (uint)NativeMethods.HTTP_API_ErrorCode.NO_ERROR:
                    case (uint)NativeMethods.HTTP_API_ErrorCode.ERROR_INSUFFICIENT_BUFFER:
                        return true;

                    // Code 2 means there is no reservation for this prefix.
                    case (uint)NativeMethods.HTTP_API_ErrorCode.ERROR_FILE_NOT_FOUND:
                        return false;

                    default:
                        throw new HttpApiException("Failed to query URL namespace reservation.", Marshal.GetExceptionForHR(HResultFromWin32(result)));
                }
            }
            finally
            {
                // Runs whether the method returned or threw, and passes the same flag that was
                // used to initialize.
                NativeMethods.HttpTerminate((uint)NativeMethods.HTTP_INITIALIZE_FLAG.HTTP_INITIALIZE_CONFIG, IntPtr.Zero);                
            }
        }

        /// <summary>
        /// Packs a Win32 error code into an HRESULT so that Marshal.GetExceptionForHR can map it to
        /// a .NET exception.
        /// </summary>
        private static int HResultFromWin32(uint errorCode)
        {
            // Because errorCode is unsigned, this branch is only taken for 0, which stays 0.
            if (errorCode <= 0)
            {
                return unchecked((int)errorCode);
            }

            // Keeps the low 16 bits, sets facility 7 and sets the failure bit. For example, 122
            // becomes 0x8007007A and 2 becomes 0x80070002.
            return (int)((errorCode & 0xFFFF) | (7 << 16) | 0x80000000);
        }

        /// <summary>
        /// The enum values and struct layouts are passed to httpapi.dll as they are, so their
        /// numbers and field order must not change.
        /// </summary>
        static class NativeMethods
        {
            internal enum HTTP_API_ErrorCode : uint
            {
                NO_ERROR = 0,
                ERROR_INSUFFICIENT_BUFFER = 122,
                ERROR_FILE_NOT_FOUND = 2,
                ErrorAlreadyExists = 183,
            }

            /// <summary>
            /// Each member's position is its native value: UrlAclInfo is 2. Inserting a member
            /// before it would change which configuration is queried.
            /// </summary>
            internal enum HTTP_SERVICE_CONFIG_ID
            {
                HttpServiceConfigIPListenList = 0,
                HttpServiceConfigSSLCertInfo,
                HttpServiceConfigUrlAclInfo,
                HttpServiceConfigMax
            };

            /// <summary>
            /// Exact (0) asks for one named entry, which is the only mode used above.
            /// </summary>
            public enum HTTP_SERVICE_CONFIG_QUERY_TYPE
            {
                HttpServiceConfigQueryExact,
                HttpServiceConfigQueryNext,
                HttpServiceConfigQueryMax
            };


            [Flags]
            internal enum HTTP_INITIALIZE_FLAG : uint
            {
                HTTP_INITIALIZE_CONFIG = 0x00000002
            }

            /// <summary>
            /// The prefix is marshaled as a pointer to a null-terminated UTF-16 string.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct HTTP_SERVICE_CONFIG_URLACL_KEY
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pUrlPrefix;

                public HTTP_SERVICE_CONFIG_URLACL_KEY(string urlPrefix)
                {
                    pUrlPrefix = urlPrefix;
                }
            }

            /// <summary>
            /// Two 16-bit fields make a 4-byte value that is passed by value to HttpInitialize.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 2)]
            internal struct HTTPAPI_VERSION
            {
                public ushort HttpApiMajorVersion;
                public ushort HttpApiMinorVersion;

                public HTTPAPI_VERSION(ushort majorVersion, ushort minorVersion)
                {
                    HttpApiMajorVersion = majorVersion;
                    HttpApiMinorVersion = minorVersion;
                }
            }

            /// <summary>
            /// Fields follow the native query structure in order; the caller sets dwToken to 0.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct HTTP_SERVICE_CONFIG_URLACL_QUERY
            {
                public HTTP_SERVICE_CONFIG_QUERY_TYPE QueryDesc;
                public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
                public uint dwToken;
            }

            internal static readonly HTTPAPI_VERSION HTTPAPI_VERSION_1 = new HTTPAPI_VERSION(1, 0);
            internal static readonly HTTPAPI_VERSION HTTPAPI_VERSION_2 = new HTTPAPI_VERSION(2, 0);


            /// <summary>
            /// Each import returns a Win32 status code as uint instead of throwing.
            /// </summary>
            [DllImport("httpapi.dll", SetLastError = true)]
            internal static extern uint HttpInitialize(HTTPAPI_VERSION Version, uint Flags, IntPtr pReserved);

            [DllImport("httpapi.dll", SetLastError = true)]
            internal static extern uint HttpTerminate(uint Flags, IntPtr pReserved);

            [DllImport("httpapi.dll", SetLastError = true)]
            internal static extern uint HttpQueryServiceConfiguration(IntPtr serviceIntPtr, HTTP_SERVICE_CONFIG_ID configId, IntPtr pInputConfigInfo, int inputConfigInfoLength, IntPtr pOutputConfigInfo, int outputConfigInfoLength, [Optional] out int pReturnLength, IntPtr pOverlapped);
        }
    }
}
