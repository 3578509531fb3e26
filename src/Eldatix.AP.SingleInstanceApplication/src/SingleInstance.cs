/*
 * Claims a process-wide named lock by creating a named mutex that this thread owns from the start.
 * InitializeAsFirstInstance reports whether this call created the mutex, which is true only for
 * the first process using that name. The handle stays in a static field until Cleanup closes it.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Eldatix.AP.SingleInstanceApplication
{
    // References:
    // - Restart with elevated privileges
    //   http://stackoverflow.com/questions/333396/raising-uac-dialog-via-c-sharp-app
    // - IPC and crashes on exit
    //   http://stackoverflow.com/questions/529091/app-crashes-on-exit-when-using-ipc-under-net-framework
    // - Application Domain Security
    //   http://msdn.microsoft.com/en-us/library/ms172303.aspx

    public static class SingleInstance
    {
        private static Mutex _singleInstanceMutex;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // The access rule gives every account full control, so a process running under another
            // user can still open the existing mutex by name.
            MutexAccessRule rule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow);

            MutexSecurity securitySettings = new MutexSecurity();
            securitySettings.AddAccessRule(rule);

            // initiallyOwned is true, but ownership is granted only when this call creates the
            // mutex. firstUse comes back false when another process already holds the name.
            _singleInstanceMutex = new Mutex(
                true,
                uniqueName,
                out var firstUse,
                securitySettings);

            return firstUse;
        }

        public static void Cleanup()
        {
            // Calling Cleanup before InitializeAsFirstInstance, or twice, does nothing.
            if (_singleInstanceMutex == null) return;
            
            // Closing the last handle to a named mutex removes it, so the next process to ask
            // becomes the first again.
            _singleInstanceMutex.Close();
            _singleInstanceMutex = null;
        }
    }
}
