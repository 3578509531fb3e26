using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Eldatix.AP.SingleInstanceApplication
{
    /// <summary>
    /// Under Mono named mutexes are seen only inside one process. On Unix an exclusive flock on a file in the
    /// temp folder stands in for the named mutex: the first instance holds it until its mutex is released.
    /// </summary>
    internal static class UnixInstanceLock
    {
        private const int ORdWr = 2;
        private const int OCreat = 0x40;
        private const int LockEx = 2;
        private const int LockNb = 4;
        private const int LockUn = 8;

        private static readonly Dictionary<Mutex, int> HeldLocks = new Dictionary<Mutex, int>();

        public static bool IsFirstInstance(string uniqueAppName, bool initiallyOwnedMutex, out Mutex mutex)
        {
            var path = Path.Combine(Path.GetTempPath(), uniqueAppName.Replace('\\', '_').Replace('/', '_').Replace(':', '_') + ".lock");
            var fd = open(path, ORdWr | OCreat, Convert.ToInt32("666", 8));
            if (fd < 0)
            {
                throw new IOException("Cannot open the instance lock file " + path);
            }

            var firstUse = flock(fd, LockEx | LockNb) == 0;
            mutex = new Mutex(initiallyOwnedMutex && firstUse);
            if (firstUse && initiallyOwnedMutex)
            {
                lock (HeldLocks)
                {
                    HeldLocks[mutex] = fd;
                }
            }
            else
            {
                close(fd);
            }

            return firstUse;
        }

        public static void Release(Mutex mutex)
        {
            int fd;
            lock (HeldLocks)
            {
                if (mutex == null || !HeldLocks.TryGetValue(mutex, out fd))
                {
                    return;
                }

                HeldLocks.Remove(mutex);
            }

            flock(fd, LockUn);
            close(fd);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string pathname, int flags, int mode);

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);
    }
}
