/*
 * Turns a WPF Application into a single-instance application by building a SingletonApplication
 * during construction. The first instance keeps the lock and the IPC listener until OnExit
 * disposes them. A later instance forwards its arguments and shuts down. The nested SingletonApp
 * routes every window action and every notification through Application.Current's dispatcher.
 * Activation runs synchronously on the UI thread, while notifications are queued.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Eldatix.AP.SingleInstanceApplication
{
    public class SingleInstanceWpfApplication : Application
    {
        private SingletonApplication _singletonAppInstance;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public SingleInstanceWpfApplication(string uniqueAppName, SingleAppInstanceMode mode)
        {
            // Application's own constructor has already set Application.Current, which the
            // SingletonApp methods rely on. The hooks run here, before a derived constructor body.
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
            _singletonAppInstance.Restart(arguments, exitCode, startInElevatedMode);
        }

        protected virtual int OtherInstanceRunningExitCode
        {
            get { return 0; }
        }

        protected CancellationToken CancellationToken => _cancellationTokenSource.Token;

        protected override void OnExit(ExitEventArgs e)
        {
            // Disposing releases the single-instance lock and unregisters the IPC channel. Another
            // launch can become the first instance once this process is shutting down.
            _singletonAppInstance.Dispose();
            _singletonAppInstance = null;
            base.OnExit(e);
        }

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

            internal sealed override void Activate()
            {
                // No main window exists yet when the base constructor activates the first
                // instance, so that call has no effect.
                if (Current.MainWindow == null) return;

                InvokeOnUIThread(() =>
                {
                    // Restoring undoes minimising. Switching Topmost on and then off lifts the
                    // window above others without pinning it, and Activate then gives it focus.
                    SystemCommands.RestoreWindow(Current.MainWindow);
                    Current.MainWindow.Topmost = true;
                    Current.MainWindow.Topmost = false;
                    Current.MainWindow.Activate();
                });
            }

            public sealed override void Exit(int exitCode)
            {
                // Shutdown must run on the UI thread. exitCode becomes the value that
                // Application.Run returns.
                InvokeOnUIThread(() => { Current.Shutdown(exitCode); });
            }

            internal sealed override void SafeInvoke(Action<string[]> func, string[] args)
            {
                // BeginInvoke queues the call and returns at once. Without a current application
                // or dispatcher, the notification is silently dropped. The arguments travel as
                // object and are cast back to string[].
                Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Normal,
                    new DispatcherOperationCallback(obj =>
                    {
                        func(obj as string[]);
                        return null;
                    }), args);
            }

            internal sealed override void SetupProcessStartInfo(ProcessStartInfo processStartInfo, bool hideWindow)
            {
                if(hideWindow) 
                    processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            private void InvokeOnUIThread(Action action)
            {
                // Invoke blocks the calling thread until the UI thread has run the action.
                var dispatcher = Current.Dispatcher;
                // Check if the current thread is not the UI thread
                if (!dispatcher.CheckAccess())
                    dispatcher.Invoke(action); // Invoke the action on the UI thread synchronously
                else
                    action(); // Invoke the action directly if it's already on the UI thread
            }
        }
    }
}
