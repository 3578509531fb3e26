/*
 * Keeps one running instance per scoped name. The constructor turns the given name into a scoped
 * name and claims a named lock: a mutex on Windows, UnixInstanceLock on Unix. The first instance
 * then hosts an IPC remoting service, and any later instance sends its command-line arguments to
 * that service and exits. Forwarded arguments either cancel the shared CancellationTokenSource, on
 * the force-exit marker, or go through SafeInvoke to OnStartupNextInstance and Activate.
 * Subclasses supply Activate, Exit, SafeInvoke and SetupProcessStartInfo, and the static helpers
 * probe or stop the first instance without building one.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Reflection;

namespace Eldatix.AP.SingleInstanceApplication
{
    /// <summary>
    /// The constructor calls the abstract members Activate and Exit, so they run before any derived
    /// constructor body and must not depend on state that body sets.
    /// </summary>
    public abstract class SingletonApplication : DisposableObject
    {
        /// <summary>
        /// Object URI under which the first instance publishes its service and to which later
        /// instances connect, so both sides must use the same value.
        /// </summary>
        private const string ServiceName = "SingleInstAppService";
        /// <summary>
        /// Marker argument list sent by ExitFirstInstance and matched element by element in the
        /// service callback.
        /// </summary>
        private static readonly string[] ForceExitParams = { "----force-exit" };
        /// <summary>
        /// Held from construction until ReleaseMutex runs in Dispose or Restart, and null
        /// afterwards.
        /// </summary>
        private Mutex _mutex;
        private IpcServerChannel _channel;
        private readonly Action<SingletonApplication, string[]> _onStartupFirstInstance;
        private readonly Action<SingletonApplication, string[]> _onStartupNextInstance;
        /// <summary>
        /// Cancelled from the remoting thread when the force-exit marker arrives; the owner decides
        /// what that cancellation stops.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        protected SingletonApplication(string uniqueAppName, SingleAppInstanceMode mode, int otherInstanceRunningExitCode,
            Action<SingletonApplication, string[]> onStartupFirstInstance,
            Action<SingletonApplication, string[]> onStartupNextInstance,
            CancellationTokenSource cancellationTokenSource)
        {
            _onStartupFirstInstance = onStartupFirstInstance;
            _onStartupNextInstance = onStartupNextInstance;
            _cancellationTokenSource = cancellationTokenSource;
            // The scoped name feeds both the lock and the channel name, so every instance in the
            // same scope meets at the same lock and the same channel.
            uniqueAppName = GetUniqueAppName(mode, uniqueAppName);
            // Passing true makes the first instance own the mutex from the moment it is created.
            var firstInstance = IsFirstInstance(uniqueAppName, true, out _mutex);
            var cmdLineArgs = GetCommandLineArgs();
            var channelName = GetChannelName(uniqueAppName);

            if (firstInstance)
            {
                // Create remote service, then first instance.
                CreateRemoteServiceInFirstInstance(channelName, mode);
                OnStartupFirstInstance(cmdLineArgs);
                Activate();
            }
            else
            {
                // The arguments are delivered to the running instance first; then the local
                // callback runs and the process ends with the caller's exit code.
                RemotelySendToFirstInstance(channelName, cmdLineArgs);
                OnStartupNextInstance(cmdLineArgs);
                Exit(otherInstanceRunningExitCode);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releasing the lock first lets a new launch claim first-instance status even if
            // unregistering the channel throws.
            ReleaseMutex();
            
            if (_channel != null)
            {
                try
                {
                    ChannelServices.UnregisterChannel(_channel);
                }
                // Under Mono the channel's Unix socket may be finalized first at process exit: unregistering it then throws
                catch (ObjectDisposedException) when (!disposing && Environment.OSVersion.Platform == PlatformID.Unix)
                {
                }
                _channel = null;
            }
        }

        /// <summary>
        /// Used by Restart as the program to launch again.
        /// </summary>
        public string ExeFilename { get { return Assembly.GetEntryAssembly().Location; } }

        protected virtual void OnStartupFirstInstance(string[] args)
        {
            _onStartupFirstInstance?.Invoke(this, args);
        }

        protected virtual void OnStartupNextInstance(string[] args)
        {
            _onStartupNextInstance?.Invoke(this, args);
        }

        public void Restart(string[] arguments, int exitCode, bool startInElevatedMode = false, bool hideWindow = false)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = ExeFilename,
                Arguments = string.Join(" ", arguments.Select(QuoteArgument)),
                UseShellExecute = true,
                CreateNoWindow = true,
            };

            // Runs before the elevation verb is set; elevation only works through the shell, which
            // UseShellExecute enables.
            SetupProcessStartInfo(startInfo, hideWindow);

            if (startInElevatedMode)
                startInfo.Verb = "runas";

            // Restart new process, then exit current.
            ReleaseMutex();
            try
            {
                Process.Start(startInfo);
                Exit(exitCode);
            }
            catch (Win32Exception ex)
            {
                // Any other Win32 error is rethrown. With code 1223 Restart returns without
                // exiting, and the lock stays released.
                if (ex.NativeErrorCode != 1223) throw;
            }
        }

        private void CreateRemoteServiceInFirstInstance(string channelName, SingleAppInstanceMode mode)
        {
            var props = new System.Collections.Hashtable();
            props["name"] = channelName;
            props["portName"] = channelName;
            props["exclusiveAddressUse"] = "false";

            // Only a system-wide instance accepts launches from other user accounts
            if (mode != SingleAppInstanceMode.SystemWide)
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    // Limits connections to the current account's name; the system-wide mode
                    // leaves the channel open to any account.
                    props["authorizedGroup"] = identity.Name;
                }
            }

            // Low filtering keeps deserialization to basic types, which is enough for the string
            // array this service receives.
            var serverProv = new BinaryServerFormatterSinkProvider
            {
                TypeFilterLevel = TypeFilterLevel.Low
            };

            _channel = new IpcServerChannel(props, serverProv);

            // Mono's IPC channel (a Unix socket) is not securable
            ChannelServices.RegisterChannel(_channel, Environment.OSVersion.Platform != PlatformID.Unix);
            RemotingServices.Marshal(new IpcRemoteService(args =>
            {
                // Exit message. This will only be sent if something goes wrong when launching the latest version.
                if (args != null && args.SequenceEqual(ForceExitParams))
                {
                    _cancellationTokenSource.Cancel();
                }
                else
                {
                    // SafeInvoke carries the call from the remoting thread into whatever context
                    // the subclass needs.
                    SafeInvoke(NotifyNewInstanceStarted, args);
                }
            }), ServiceName);
        }

        private void NotifyNewInstanceStarted(string[] args)
        {
            OnStartupNextInstance(args);
            // Activation is skipped for launches from another session, so the window is not
            // brought forward where that user cannot see it.
            if (IsCallerInSameWindowsSession())
                Activate();
        }

        private bool IsCallerInSameWindowsSession()
        {
            var curProc = Process.GetCurrentProcess();
            // Returns true if any other process with this process's name runs in the current
            // session, and takes that process as the caller.
            return Process.GetProcessesByName(curProc.ProcessName).Any(x => x.Id != curProc.Id && x.SessionId == curProc.SessionId);
        }

        private class IpcRemoteService : MarshalByRefObject
        {
            private readonly Action<string[]> _notifyNewInstanceStartedFunc;
            public IpcRemoteService(Action<string[]> notifyNewInstanceStartedFunc)
            {
                _notifyNewInstanceStartedFunc = notifyNewInstanceStartedFunc;
            }

            // Virtual: the caller's "remote?." compiles to a non-virtual call, which Mono runs on the proxy itself
            public virtual void NotifyNewInstanceStarted(string[] args)
            {
                _notifyNewInstanceStartedFunc(args);
            }

            public override object InitializeLifetimeService()
            {
                // Returning null gives the service an unlimited lease, so it stays reachable for
                // as long as the process runs.
                return null;
            }
        }

        /// <summary>
        /// Windows argument quoting, so that an argument with spaces reaches the new process whole.
        /// Backslashes before a quote are doubled and the quote escaped, and trailing backslashes
        /// are doubled so they don't escape the closing quote.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Example: say "hi"\ becomes "say \"hi\"\\". Each quote is escaped, and the trailing
            // backslash is doubled so it cannot escape the closing quote.
            return "\"" + Regex.Replace(Regex.Replace(value, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
        }

        private static string[] GetCommandLineArgs()
        {
            // The application was not clickonce deployed
            if (AppDomain.CurrentDomain.ActivationContext == null)
            {
                // Skip the first arg, since it is part of commandLine
                return (from arg in Environment.GetCommandLineArgs().Skip(1) select arg).ToArray();
            }

            throw new NotSupportedException("ClickOnce deployment is not supported.");
        }

        internal abstract void Activate();

        public abstract void Exit(int exitCode);
        
        internal abstract void SafeInvoke(Action<string[]> func, string[] args);
        
        internal abstract void SetupProcessStartInfo(ProcessStartInfo processStartInfo, bool hideWindow);

        private void ReleaseMutex()
        {
            // Makes ReleaseMutex idempotent, so Restart followed by Dispose releases the lock only
            // once.
            if (_mutex == null) return;

            UnixInstanceLock.Release(_mutex);
            _mutex.Close();
            _mutex = null;
        }

        public static void ExitFirstInstance(SingleAppInstanceMode mode, string uniqueAppName)
        {
            uniqueAppName = GetUniqueAppName(mode, uniqueAppName);
            // Probes with an unowned mutex and closes the handle at once. If another process
            // already created it, the force-exit marker is sent to that process's channel.
            var firstInstance = IsFirstInstance(uniqueAppName, false, out var mutex);
            mutex?.Close();

            if(!firstInstance)
                RemotelySendToFirstInstance(GetChannelName(uniqueAppName), ForceExitParams);
        }

        public static bool IsFirstInstance(SingleAppInstanceMode mode, string uniqueAppName)
        {
            uniqueAppName = GetUniqueAppName(mode, uniqueAppName);
            // True only when no other process holds the scoped name; the probe's own handle is
            // closed right away.
            var isFirstInstance = IsFirstInstance(uniqueAppName, false, out var mutex);
            mutex?.Close();

            return isFirstInstance;
        }

        private static string GetUniqueAppName(SingleAppInstanceMode mode, string uniqueAppName)
        {
            switch (mode)
            {
                case SingleAppInstanceMode.SystemWide:
                    // Example: MyApp becomes Global\MyApp, a kernel name visible across sessions
                    // on Windows.
                    uniqueAppName = @"Global\" + uniqueAppName;
                    break;
                case SingleAppInstanceMode.UserWide:
                    // Example: MyApp for user bob becomes MyApp-bob.
                    uniqueAppName = uniqueAppName + "-" + Environment.UserName;
                    break;
                case SingleAppInstanceMode.OnlyIfSameAppLocationRunning:
                    // Example: base folder C:\Apps\Tool\ gives MyApp-c__apps_tool, after trimming
                    // the trailing slash, lowercasing, and replacing slashes and colons with
                    // underscores.
                    uniqueAppName = uniqueAppName + "-" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/').ToLowerInvariant()
                        .Replace('\\', '_').Replace('/', '_').Replace(':', '_');
                    break;
                case SingleAppInstanceMode.SessionWide:
                // SessionWide and Default keep the name unchanged, and a name without the Global\
                // prefix is scoped to the session on Windows.
                default:
                    break;
            }

            return uniqueAppName;
        }

        private static string GetChannelName(string uniqueAppName)
        {
            var channelName = uniqueAppName + ":SingleAppIpcChannel";
            // Mono's IPC channel is a Unix socket in the temp folder, whose path holds at most 107 bytes
            if (Environment.OSVersion.Platform == PlatformID.Unix && Encoding.UTF8.GetByteCount(Path.Combine(Path.GetTempPath(), channelName)) > 107)
            {
                using (var sha1 = SHA1.Create())
                    channelName = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(channelName))).Replace("-", "") + ":SingleAppIpcChannel";
            }
            return channelName;
        }

        private static void RemotelySendToFirstInstance(string channelName, string[] args)
        {
            // Tell the first instance that this new instance was started
            // Register the client channel (on client side)
            ChannelServices.RegisterChannel(new IpcClientChannel(), Environment.OSVersion.Platform != PlatformID.Unix);
            var uri = "ipc://" + channelName + "/" + ServiceName;

            // Connect to remote service
            var remote = (IpcRemoteService)RemotingServices.Connect(typeof(IpcRemoteService), uri);
            // The call runs synchronously in the first instance, so this method returns only after
            // that instance has handled the arguments.
            remote?.NotifyNewInstanceStarted(args);
        }

        private static bool IsFirstInstance(string uniqueAppName, bool initiallyOwnedMutex, out Mutex mutex)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return UnixInstanceLock.IsFirstInstance(uniqueAppName, initiallyOwnedMutex, out mutex);

            var mutexSecurity = new MutexSecurity();
            // Granting full control to everyone lets processes of other accounts open the same
            // named mutex, which the system-wide mode needs.
            mutexSecurity.AddAccessRule(new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow));

            // firstUse is true only when this call created the mutex, and false when another
            // process already holds the name.
            mutex = new Mutex(initiallyOwnedMutex, uniqueAppName, out var firstUse, mutexSecurity);
            return firstUse;
        }
    }

    // References:
    // - Restart with elevated privileges
    //   http://stackoverflow.com/questions/333396/raising-uac-dialog-via-c-sharp-app
    // - IPC and crashes on exit
    //   http://stackoverflow.com/questions/529091/app-crashes-on-exit-when-using-ipc-under-net-framework
    // - Application Domain Security
    //   http://msdn.microsoft.com/en-us/library/ms172303.aspx

    public enum SingleAppInstanceMode
    {
        /// <summary>
        /// Adds the Global\ prefix, so a single instance exists across every session and user on
        /// the machine.
        /// </summary>
        SystemWide,

        // New instances will be visible to each user sessions
        SessionWide,

        // New instances will only be visible to the current user, and new user sessions
        UserWide,

        // Same as SessionWide
        Default,

        // New instances will only see an instance started from the same application folder
        OnlyIfSameAppLocationRunning,
    }
}
