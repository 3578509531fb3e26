/*
 * Base class for console programs. A subclass's Main calls the static Run<T>, which enables visual
 * styles, constructs T, and blocks on RunWithErrorHandlingAsync. That method logs startup, gives
 * the console window the executable's icon, and parses the arguments into the subclass's marked
 * properties. It then awaits the overridable MainAsync. Any exception becomes exit code 1, or is
 * rethrown when a debugger is attached. Subclasses also get helpers for the console window,
 * waiting for Ctrl+C, and prompting for a debugger. The per-instance trace listener is disposed
 * when the run ends.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Eldatix.CD.Tracing;
using Eldatix.CD.Win32;

namespace Eldatix.CD.ConsoleApplication
{
    public class CDConsoleApp
    {
        /// <summary>
        /// Null when the process has no console window, so subclasses must check it before use.
        /// </summary>
        protected AppUserModel AppUserModel { get; } = NativeMethods.GetConsoleWindow() == IntPtr.Zero ? null : new AppUserModel(NativeMethods.GetConsoleWindow());
        /// <summary>
        /// Subscribed to this assembly's event source in the constructor and disposed at the end of
        /// RunWithErrorHandlingAsync.
        /// </summary>
        protected CDTraceListener TraceListener { get; } = new CDTraceListener(EventLevel.LogAlways, EventLevel.LogAlways);

        protected CDConsoleApp()
        {
            this.TraceListener.AddEventSource(CDConsoleApp.Log);
        }

        /// <summary>
        /// Queried on each access rather than cached.
        /// </summary>
        protected IntPtr WindowHandle => NativeMethods.GetConsoleWindow();

        protected bool WindowVisible
        {
            get
            {
                var hWnd = NativeMethods.GetConsoleWindow();
                return hWnd != IntPtr.Zero && NativeMethods.IsWindowVisible(hWnd);
            }
            set
            {
                var hWnd = NativeMethods.GetConsoleWindow();
                if (hWnd != IntPtr.Zero)
                {
                    NativeMethods.ShowWindow(hWnd, value ? ShowWindowCommand.Show : ShowWindowCommand.Hide);
                }
            }
        }

        protected async Task PressCtrlCToExit(Func<CancellationToken, Task> action = null)
        {
            using (var cts = new CancellationTokenSource())
            {
                Console.WriteLine("Press Ctrl+C to exit  . . .");
                Console.CancelKeyPress += (s, e) =>
                {
                    // Cancelling the default termination keeps the process alive; the awaited
                    // action sees the token cancel instead.
                    e.Cancel = true;
                    cts.Cancel();
                };
                try
                {
                    if (action == null)
                        action = ct => Task.Delay(Timeout.Infinite, ct);
                    // Only TaskCanceledException is swallowed; an OperationCanceledException
                    // thrown directly by the action propagates to the caller.
                    await action(cts.Token);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        protected void RequestDebug(string descriptor = null)
        {
            if (Debugger.IsAttached)
                return;
            using (var process = Process.GetCurrentProcess())
            {
                // The leading space makes the text read, for example, "to debug startup." for
                // descriptor "startup", or "to debug." for none.
                if (descriptor != null)
                    descriptor = " " + descriptor;
                // The console window is passed as the owner of the message box.
                var window = new ConsoleWin32Window();
                var message = $"Attach to process {process.ProcessName} " +
                              $"({process.Id}) to debug{descriptor}.";
                MessageBox.Show(window, message, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        protected virtual Task<int> MainAsync() => Task.FromResult(0);

        async Task<int> RunWithErrorHandlingAsync(string[] args)
        {
            using (this.TraceListener)
            {
                try
                {
                    using (var process = Process.GetCurrentProcess())
                    using (var icon = Icon.ExtractAssociatedIcon(process.MainModule.FileName))
                    {
                        Log.Started(process.MainModule.FileName, Environment.CurrentDirectory);
                        if (icon != null)
                        {
                            // Both the small and the big icon are set, so the title bar and the
                            // larger window views show the executable's icon.
                            NativeMethods.SendMessage(NativeMethods.GetConsoleWindow(), NativeMethods.WM_SETICON,
                                new IntPtr(NativeMethods.ICON_SMALL), icon.Handle);
                            NativeMethods.SendMessage(NativeMethods.GetConsoleWindow(), NativeMethods.WM_SETICON,
                                new IntPtr(NativeMethods.ICON_BIG), icon.Handle);
                        }

                        // Parsing happens inside the try, so a bad argument is logged and turns
                        // into exit code 1 like any other failure.
                        var parser = new ArgumentParser(this);
                        parser.ParseArguments(args);

                        return await this.MainAsync();
                    }
                }
                catch (Exception exc)
                {
                    Log.UnhnadledException(exc.ToString());
                    // Under a debugger the exception is rethrown so it breaks where it can be
                    // inspected.
                    if (Debugger.IsAttached)
                        throw;
                    return 1;
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread until the async run completes and returns its exit code.
        /// </summary>
        int Run(string[] args) => this.RunWithErrorHandlingAsync(args).Result;

        protected static int Run<T>(string[] args) where T : CDConsoleApp, new()
        {
            // Must run before any window is created, including RequestDebug's message box. Null
            // args are treated as no arguments. Mono's WinForms needs an X display for this, so it
            // is skipped on Unix, where it only changes how message boxes look.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            return new T().Run(args ?? new string[0]);
        }
        static CDConsoleAppEventSource Log => CDConsoleAppEventSource.Log;

        sealed class ConsoleWin32Window : IWin32Window
        {
            public ConsoleWin32Window()
            {
                this.Handle = NativeMethods.GetConsoleWindow();
            }

            public IntPtr Handle { get; }
        }
    }
}
