/*
 * Hosts a kiosk-style WebView2 window that shows the shop floor web interface and keeps it
 * reachable. The constructor clears the cache, shows the Loading view, points WebView2 at a
 * bundled runtime folder and enables kiosk mode. It then starts one background task that polls the
 * shop floor URI until it answers, navigates to it, and only then connects the update listener. A
 * timer periodically inspects the page and re-runs the same navigation when no known marker is
 * present. The window closes only through ExitApplication, either from a button or from an update
 * notification; extra mouse buttons are intercepted through a window hook so they cannot navigate.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Helpers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using Eldatix.CD.Module.KeyboardScanner;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Notifications.Client;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Native;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Utils;
using FontFamily = System.Windows.Media.FontFamily;
using Keys = System.Windows.Forms.Keys;
using Size = System.Drawing.Size;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow
    {
        /// <summary>
        /// Assigned only inside StartUpdateListenerAsync, after the first navigation has finished;
        /// it stays unusable if creation or connection throws.
        /// </summary>
        private UpdateNotificationListener _updateNotificationListener;
        /// <summary>
        /// Used as both due time and period of _timer, so the first check runs three minutes after
        /// construction; it is also logged when a refresh is forced.
        /// </summary>
        private static readonly TimeSpan ForcedRefreshCheck = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Its callback runs on a thread pool thread; OnForceRefresh suspends the timer while it
        /// works and rearms it in its finally block.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Set on the dispatcher when an update starts, so that OnClosing skips TidyUp for that
        /// close.
        /// </summary>
        private bool _autoUpdateStarted;
        /// <summary>
        /// Gate read by OnClosing: only ExitApplication sets it, so a close request that does not
        /// go through ExitApplication is cancelled.
        /// </summary>
        private bool _closeCommandCalled;

        /// <summary>
        /// Set by WndProc when an extra mouse button is pressed and the browser could go back or
        /// forward; webView_NavigationStarting then cancels that one navigation and clears it.
        /// </summary>
        private bool _canNavigateOnMouseXButtonDown;
        private static readonly string ShopFloorUri = ShellConnectivitySettings.Instance.ShopFloorInterfaceUri + @"/" + ShellConnectivitySettings.Instance.CustomerShortName;

        protected MainScreenViewModel ViewModel { get; set; }

        public BrowserWindow()
        {
            Native.InetCache.ClearCache();

            ViewModel = new MainScreenViewModel();
            this.DataContext = ViewModel;
            // Starts in Loading so the loading view stays up until NavigateToSFIAsync switches to
            // Browser.
            ViewModel.CurrentViewState = CurrentView.Loading;

            // Process-wide for connections made through System.Net; it accepts a certificate only
            // when validation reported no policy errors. WebView2 has its own handler,
            // CoreWebView2_ServerCertificateErrorDetected.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
            {
                return errors == System.Net.Security.SslPolicyErrors.None;
            };

            // Must run before webView is touched, because the control is created from the XAML
            // here.
            InitializeComponent();

            // Both handlers only log; neither marks the exception as handled.
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Picks the runtime subfolder that matches the process bitness.
            var browserExecutableFolderName = Environment.Is64BitProcess ? "x64" : "x86";

            // Has to be set before the core is created, which happens on the first
            // EnsureCoreWebView2Async call in NavigateToSFIAsync.
            webView.CreationProperties = new Microsoft.Web.WebView2.Wpf.CoreWebView2CreationProperties()
            {
                BrowserExecutableFolder = Path.Combine(GetWebView2Directory(), browserExecutableFolderName)
            };

            EnvironmentHelper.EnableKioskMode();

            // Not awaited: the listener connects only after the URI is reachable and navigation is
            // done, and exceptions from this chain are not observed here.
            Task.Run(async () =>
            {
                await NavigateToSFIAsync();
                await StartUpdateListenerAsync();
            });

            _timer = new Timer(OnForceRefresh, null, ForcedRefreshCheck, ForcedRefreshCheck);

            EnvironmentHelper.KeysCapture.CapturedSpecialKeys += OnCapturedSpecialKeys;
        }

        /// <summary>
        /// Looks four folders above the assembly's folder, in Prerequisites, for a folder whose
        /// name starts with "Prerequisity.WebView2."; SingleOrDefault throws if there are several,
        /// and none raises InvalidOperationException, so construction fails either way.
        /// </summary>
        private string GetWebView2Directory()
        {
            var directory = Directory
                .GetDirectories(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\..\..\Prerequisites"), "Prerequisity.WebView2.*",
                    SearchOption.TopDirectoryOnly)
                .SingleOrDefault();

            if (directory == null)
            {
                throw new InvalidOperationException("WebView2 prereqisity not found!");
            }

            return directory;
        }

        private void OnCapturedSpecialKeys(object sender, CapturedKeysEventArgs eventArgs)
        {
            // Left Control and left Shift must both be held and right Alt must not; other modifier
            // flags do not matter.
            if (eventArgs.ControlKey.HasFlag(PressedKey.RMenu) || !eventArgs.ControlKey.HasFlag(PressedKey.LControl) || !eventArgs.ControlKey.HasFlag(PressedKey.LShift))
            {
                return;
            }

            // Q toggles kiosk mode through OnDevTools, which does nothing unless DebugMode is set.
            if(eventArgs.Key == Keys.Q)
            {
                OnDevTools();
            }
        }

        /// <summary>
        /// Runs on the thread pool; every failure is logged and swallowed, so the window keeps
        /// running without update notifications.
        /// </summary>
        private Task StartUpdateListenerAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    // Single() throws unless exactly one brand is configured; the catch below logs
                    // that.
                    _updateNotificationListener = new UpdateNotificationListener((TorvaNiaBrand)SecuritySettings.Instance.Brands.Single(),
                        SecuritySettings.Instance.CustomerId);
                    await _updateNotificationListener.ConnectAsync();
                    _updateNotificationListener.UpdateStarted += UpdateNotificationListener_UpdateStarted;
                }
                catch (Exception ex)
                {
                    ShellEventSource.Log.Failure(ex);
                }
            });
        }

        private void UpdateNotificationListener_UpdateStarted(object sender, EventArgs e)
        {
            ShellEventSource.Log.StopShellOnAutoUpdate();

            // invoke as UpdateStarted is already raised from the background thread
            // and no UI operations are allowed, like Close()
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Set before ExitApplication so that OnClosing sees an update close and skips
                // TidyUp.
                _autoUpdateStarted = true;
                ExitApplication();
            });
        }

        /// <summary>
        /// Shared by startup, NavigateToLoginScreenAsync and OnForceRefresh: it waits until the URI
        /// answers, then on the UI thread makes sure the core exists, exposes the host object, sets
        /// Source and switches to the Browser view.
        /// </summary>
        private Task NavigateToSFIAsync()
        {
            return Task.Run(async () =>
            {
                // Shared with the delayed task and the dispatcher callback below, which sets it
                // once navigation is done.
                var navigated = false;

                // Not awaited: after two seconds it shows the loading view only if navigation has
                // not finished and the view is not already Loading, with the bottom panel
                // collapsed to height 0.
                Task.Run(() =>
                {
                    // DA5-11574
                    // Wait some time before showing loading screen for potential discarded view
                    Thread.Sleep(2000);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!navigated && ViewModel.CurrentViewState != CurrentView.Loading)
                        {
                            LoadingPanelBottom.Height = 0;
                            ViewModel.CurrentViewState = CurrentView.Loading;
                        }
                    });
                });
                
                // Start time of the polling loop, used to measure how long the URI has been
                // unavailable.
                var isNavigationTimeout = DateTimeOffset.UtcNow;
                var isSfiAvailable = false;
                // Polls every ten seconds with no upper bound; the loop exits only once the URI
                // answers.
                while (!isSfiAvailable)
                {
                    isSfiAvailable = await UriChecker.IsUriAvailableAsync(ShopFloorUri);
                    if (!isSfiAvailable)
                    {
                        // Once more than 65 seconds have passed, NaN (automatic height) makes the
                        // bottom panel visible; with ten-second waits this first happens at
                        // roughly the eighth check, about 70 seconds in.
                        if (DateTimeOffset.UtcNow - isNavigationTimeout > TimeSpan.FromSeconds(65))
                        {
                            Application.Current.Dispatcher.Invoke(() => LoadingPanelBottom.Height = double.NaN);
                        }

                        await Task.Delay(10 * 1000);
                    }
                }

                // Invoke returns the Task of the async lambda, which is awaited so that the
                // UI-thread work finishes before this method's task completes.
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    // The first call creates the core with CreationProperties; later calls reuse
                    // the existing one.
                    await webView.EnsureCoreWebView2Async();

                    // Exposes a new hostObject to our main window
                    // https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/hostobject?tabs=win32
                    webView.CoreWebView2.AddHostObjectToScript("shell", new SFIScriptCommands(this));

                    // Setting Source raises webView_NavigationStarting and later
                    // webView_NavigationCompleted.
                    webView.Source = new Uri(ShopFloorUri, UriKind.Absolute);
                    ViewModel.CurrentViewState = CurrentView.Browser;
                    navigated = true;
                });
            });
        }

        public Task NavigateToLoginScreenAsync()
        {
            return NavigateToSFIAsync();
        }

        /// <summary>
        /// Returns an empty string unless the Browser view is shown; otherwise it captures the
        /// screen area at the webView's position and size, encodes it as PNG and returns it as
        /// Base64.
        /// </summary>
        public string MakeScreenshot()
        {
            if (ViewModel.CurrentViewState != CurrentView.Browser)
            {
                return string.Empty;
            }

            // The offset is relative to this window, taken from the webView's origin.
            var topLeftPoint = webView.TransformToAncestor(this).Transform(new System.Windows.Point());
            using var stream = new System.IO.MemoryStream();

            ShellUtils.CaptureScreen(topLeftPoint.X, 
                    topLeftPoint.Y,
                    webView.ActualWidth,
                    webView.ActualHeight)
                .Save(stream, ImageFormat.Png);
            
            stream.Position = 0;

            return Convert.ToBase64String(stream.ToArray());
        }

        /// <summary>
        /// Does nothing unless DebugMode is set; Topmost decides which way it toggles, so each call
        /// alternates between windowed mode with dev tools and kiosk mode.
        /// </summary>
        private void OnDevTools()
        {
            if (!EnvironmentSettings.Instance.DebugMode)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.Topmost) // exit kiosk/fullscreen mode
                {
                    ShellEventSource.Log.ExitingApplicationFullscreenMode();

                    EnvironmentHelper.DisableKioskMode();

                    this.Topmost = false;
                    this.WindowState = WindowState.Normal;
                    this.ResizeMode = ResizeMode.CanResize;
                    this.WindowStyle = WindowStyle.SingleBorderWindow;

                    // Dev tools open only if the core has already been created.
                    webView.CoreWebView2?.OpenDevToolsWindow();
                }
                else // enter kiosk/fullscreen mode
                {
                    ShellEventSource.Log.RestoringApplicationFullscreenMode();

                    this.WindowStyle = WindowStyle.None;
                    this.ResizeMode = ResizeMode.NoResize;
                    this.WindowState = WindowState.Maximized;
                    this.Topmost = true;

                    EnvironmentHelper.EnableKioskMode();
                }
            });
        }

        /// <summary>
        /// The HwndSource exists only once the window handle has been created, which is why the
        /// hook is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Hook the window messages to catch the extra mouse buttons
            base.OnSourceInitialized(e);
            var source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Never sets handled and always returns zero, so every message still reaches WPF's own
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            void HandleXButtonDown()
            {
                // The high word of wParam names the button, e.g. wParam 0x00010000 gives 1
                // (XBUTTON1) and 0x00020000 gives 2 (XBUTTON2).
                switch ((int)((wParam.ToInt64() >> 16) & 0xFFFFL))
                {
                    case 1: // XBUTTON1
                        _canNavigateOnMouseXButtonDown = webView.CanGoBack;
                        return;
                    case 2: // XBUTTON2
                        _canNavigateOnMouseXButtonDown = webView.CanGoForward;
                        break;
                }
            }

            // Handle messages...
            switch (msg)
            {
                // #define WM_XBUTTONDOWN 0x020B
                case 0x020B:
                    HandleXButtonDown();
                    break;
                // #define WM_PARENTNOTIFY 0x0210
                case 0x0210:
                    // For WM_PARENTNOTIFY the low word carries the child window's message, so
                    // presses over a child window are caught too.
                    var command = (int)(wParam.ToInt64() & 0xFFFFL);
                    if (command == 0x020B)
                    {
                        HandleXButtonDown();
                    }

                    break;
            }

            return IntPtr.Zero;
        }

        public void ExitApplication()
        {
            _closeCommandCalled = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any close that did not come through ExitApplication is cancelled.
            e.Cancel = !_closeCommandCalled;
            // TidyUp runs only for a close that will go ahead and was not started by an
            // auto-update.
            if (!e.Cancel && !_autoUpdateStarted)
            {
                TidyUp();
            }

            base.OnClosing(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ShellEventSource.Log.Failure(e?.ExceptionObject?.ToString());
        }

        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            ShellEventSource.Log.Failure(e?.Exception);
        }

        /// <summary>
        /// Stops the refresh timer and leaves kiosk mode.
        /// </summary>
        private void TidyUp()
        {
            _timer?.Dispose();
            EnvironmentHelper.DisableKioskMode();
        }

        private void ExitApp_EventHandler(object sender, RoutedEventArgs e)
        {
            ExitApplication();
        }

        /// <summary>
        /// Only on successful initialization: subscribes to certificate and download events and
        /// turns off accelerator keys, context menus, autofill, zoom, the status bar and swipe
        /// navigation.
        /// </summary>
        private void webView_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                webView.CoreWebView2.ServerCertificateErrorDetected += CoreWebView2_ServerCertificateErrorDetected;
                webView.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;

                var settings = webView.CoreWebView2.Settings;
                settings.AreBrowserAcceleratorKeysEnabled = false;
                settings.AreDefaultContextMenusEnabled = false;
                settings.IsGeneralAutofillEnabled = false;
                settings.IsPasswordAutosaveEnabled = false;
                settings.IsPinchZoomEnabled = false;
                settings.IsZoomControlEnabled = false;
                settings.IsStatusBarEnabled = false;
                settings.IsSwipeNavigationEnabled = false;
            }
        }

        private void CoreWebView2_DownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            // Every download is cancelled; only its URI is logged.
            e.Cancel = true;
            e.Handled = true;

            ShellEventSource.Log.DownloadCancelled(e.DownloadOperation?.Uri);
        }

        private void CoreWebView2_ServerCertificateErrorDetected(object sender, CoreWebView2ServerCertificateErrorDetectedEventArgs e)
        {
            var cert = e.ServerCertificate?.ToX509Certificate2();
            ShellEventSource.Log.Failure($"Server certificate error: {e.ErrorStatus}. Certificate thumbprint: {cert?.Thumbprint ?? "NULL"}");

            // Certificate errors are never bypassed; the thumbprint is logged and the request is
            // cancelled.
            e.Action = CoreWebView2ServerCertificateErrorAction.Cancel;
        }

        [SuppressMessage("Siemens.Rules.CSharp", "RULE03_AVOID_MAGIC_CONSTANT")]
        private void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                ShellEventSource.Log.BrowserNavigatedTo(webView.Source?.ToString());
            }
            else
            {
                // Cancelled operations are not logged as failures, such as the ones cancelled in
                // webView_NavigationStarting.
                if (e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled)
                {
                    return;
                }

                ShellEventSource.Log.BrowserNavigationFailed($"Code: {e.HttpStatusCode}, Status: {e.WebErrorStatus}");
            }
        }

        private void webView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Consumes the flag set by WndProc: exactly one navigation is cancelled and not
            // logged.
            if (_canNavigateOnMouseXButtonDown)
            {
                _canNavigateOnMouseXButtonDown = false;
                e.Cancel = true;
                return;
            }

            ShellEventSource.Log.BrowserIsNavigatingTo(e.Uri);
        }

        private void RestartDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShellEventSource.Log.RestartOfTheComputerRequested();
                // Collapses the bottom panel before the restart; a false result and an exception
                // are logged separately.
                LoadingPanelBottom.Height = 0;
                if (!EnvironmentHelper.RestartComputer())
                {
                    ShellEventSource.Log.RestartOfTheComputerFailed();
                }
            }
            catch (Exception ex)
            {
                ShellEventSource.Log.RestartOfTheComputerFailedWithException(ex.ToString());
            }
        }

        private void RestartApplicationButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShellEventSource.Log.RestartOfTheApplicationRequested();
                // Same steps as the device restart, but for restarting the host application.
                LoadingPanelBottom.Height = 0;
                if (!EnvironmentHelper.RestartHost())
                {
                    ShellEventSource.Log.RestartOfTheApplicationFailed();
                }
            }
            catch (Exception ex)
            {
                ShellEventSource.Log.RestartOfTheApplicationFailedWithException(ex.ToString());
            }
        }

        /// <summary>
        /// async void, so every exception is caught here; the timer is suspended during the check
        /// and rearmed in finally.
        /// </summary>
        private async void OnForceRefresh(object state)
        {
            // DA5-11903: Note about timeout. Always force refresh after this period from any state.
            // Force refresh only when not initiated by this app (e.g. when Siemens is offline).
            // One reason can be that all of the sure-touch widgets are in inconsistent state.
            // As soon as the change happens, refresh will happen automatically on this particular state change.
            // Or on the widget focus when the widget is back. But if it doesn't happen for any reason we want to give user a chance to get out of it.
            // When this timer tick event is fired - stop the timer, so that new events are not raised and wait for devices to restore.
            _timer.Change(Timeout.InfiniteTimeSpan, TimeSpan.FromMilliseconds(-1));

            try
            {
                // The page check runs on the UI thread because it reads the webView and the view
                // model.
                var checkPassed = await Application.Current.Dispatcher.Invoke(async () =>
                {
                    if (webView.CoreWebView2 == null)
                    {
                        return false;
                    }

                    // ExecuteScriptAsync returns the result encoded as JSON, so Json.Decode turns
                    // the quoted HTML back into a plain string.
                    var domString = await webView.CoreWebView2?.ExecuteScriptAsync(@"document.body.outerHTML");
                    dynamic pageStatus = domString != null ? Json.Decode(domString) : null;

                    // https://learn.microsoft.com/en-us/microsoft-edge/webview2/how-to/communicate-btwn-web-native
                    if (pageStatus?.Contains("applicationPayload") == true || pageStatus?.Contains("APP_PAYLOAD") == true || ViewModel.CurrentViewState == CurrentView.Loading)
                    {
                        ShellEventSource.Log.ForceRefreshIgnored();
                        return false;
                    }

                    return true;
                });

                if (!checkPassed)
                {
                    return;
                }

                ShellEventSource.Log.ForcingRefreshFromShell(ForcedRefreshCheck.ToString());

                // Re-runs the full navigation, including waiting until the URI answers, while the
                // timer stays suspended.
                await NavigateToSFIAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ShellEventSource.Log.Failure(ex);
            }
            finally
            {
                // Rearms the timer after a skip, a refresh or a failure alike.
                _timer.Change(ForcedRefreshCheck, ForcedRefreshCheck);
            }
        }
    }
}
