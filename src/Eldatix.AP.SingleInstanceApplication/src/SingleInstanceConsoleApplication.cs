/*
 * Adapts SingletonApplication to console programs. Creating the object immediately decides whether
 * this process is the first instance and runs the matching virtual hook. The nested SingletonApp
 * never activates a window. It runs notifications directly on the thread that delivers them and
 * ends a process with Environment.Exit. Restart reads the console window's visibility so that a
 * relaunch keeps the same visibility.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Eldatix.AP.SingleInstanceApplication
{
    public class SingleInstanceConsoleApplication
    {
        private readonly SingletonApplication _singletonAppInstance;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public SingleInstanceConsoleApplication(string uniqueAppName, SingleAppInstanceMode mode)
        {
            // The hooks and OtherInstanceRunningExitCode are called inside this constructor,
            // before a derived class's constructor body has run, so overrides cannot rely on state
            // set there. In a second instance, Exit ends the process before this constructor
            // returns.
            _singletonAppInstance = new SingletonApp(uniqueAppName, mode, OtherInstanceRunningExitCode,
                OnStartupFirstInstance, OnStartupNextInstance, _cancellationTokenSource);
        }

        protected virtual void OnStartupFirstInstance(SingletonApplication singletonApplication, string[] args)
        {
        }

        protected virtual void OnStartupNextInstance(SingletonApplication singletonApplication, string[] args)
        {
        }

        public void Restart(string[] arguments, int exitCode, bool startInElevatedMode = false)
        {
            // hideWindow is the inverse of the console's visibility. A restart from a hidden
            // console therefore starts hidden, and one from a visible console does not.
            _singletonAppInstance.Restart(arguments, exitCode, startInElevatedMode,
                !((SingletonApp)_singletonAppInstance).IsConsoleWindowVisible);
        }

        protected virtual int OtherInstanceRunningExitCode
        {
            get { return 0; }
        }

        protected CancellationToken CancellationToken => _cancellationTokenSource.Token;

        private class SingletonApp : SingletonApplication
        {
            public SingletonApp(string uniqueAppName, SingleAppInstanceMode mode, int otherInstanceRunningExitCode,
                Action<SingletonApplication, string[]> onStartupFirstInstance,
                Action<SingletonApplication, string[]> onStartupNextInstance,
                CancellationTokenSource cancellationTokenSource)
                : base(uniqueAppName, mode, otherInstanceRunningExitCode, onStartupFirstInstance,
                    onStartupNextInstance, cancellationTokenSource)
            {
            }

            // Shouldn't activate console window, because it creates a disturbance in the user experience
            internal sealed override void Activate()
            {
            }

            public sealed override void Exit(int exitCode)
            {
                // Mono's runtime may hang or abort at exit while the channel still listens: close it first
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Dispose();
                // Environment.Exit ends the whole process with exitCode, including when called
                // from the base constructor for a second instance.
                Environment.Exit(exitCode);
            }

            internal sealed override void SafeInvoke(Action<string[]> func, string[] args)
            {
                // The callback runs synchronously on the caller's thread. For a message from
                // another instance, that is the thread serving the IPC call, not the program's
                // main thread.
                func(args);
            }

            internal sealed override void SetupProcessStartInfo(ProcessStartInfo processStartInfo, bool hideWindow)
            {
                // Unlike the WPF version, this always requests no new window and adds a hidden
                // window style only when asked.
                processStartInfo.CreateNoWindow = true;
                if(hideWindow) 
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            [DllImport("kernel32.dll")]
            private static extern IntPtr GetConsoleWindow();

            [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
            private static extern bool IsWindowVisible(IntPtr hWnd);

            /// <summary>
            /// Both calls are P/Invokes into Windows system libraries. GetConsoleWindow returns a
            /// zero handle when the process has no console, and IsWindowVisible reports false for
            /// that handle.
            /// </summary>
            public bool IsConsoleWindowVisible => IsWindowVisible(GetConsoleWindow());
        }
    }
}
