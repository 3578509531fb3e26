using System;
using System.Diagnostics.Tracing;
using Eldatix.CD.Module.KeyboardScanner;

using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging
{
    /// <summary>
    /// The shell's events: start-up listings, browser navigation, script commands, kiosk keyboard, restarts and the
    /// update-notification hub. A single instance exists, created on first access to Log, which registers it with
    /// the log listener.
    /// </summary>
    internal sealed class ShellEventSource : EventSource
    {
        private ShellEventSource()
            : base("TorvaNia-ShopFloorInterface-Shell-Events")
        {
            LogListener.RegisterEvents(this);
        }

        private static readonly Lazy<ShellEventSource> _instance = new Lazy<ShellEventSource>(() => new ShellEventSource(), true);

        public static ShellEventSource Log => _instance.Value;

        protected override void Dispose(bool disposing)
        {
        }

        [Event(1, Level = EventLevel.Error, Message = "{0}")]
        public void Failure(string message)
        {
            WriteEvent(1, message);
        }

        [NonEvent]
        public void Failure(Exception exception)
        {
            Failure(exception?.ToString());
        }

        [Event(2, Level = EventLevel.Informational, Message = "URL reservations: {0}")]
        public void UrlaclListing(string listing)
        {
            WriteEvent(2, listing);
        }

        [Event(3, Level = EventLevel.Warning, Message = "Listing of the URL reservations failed: {0}")]
        public void ListingUrlaclFailed(string message)
        {
            WriteEvent(3, message);
        }

        [Event(4, Level = EventLevel.Informational, Message = "SSL certificate bindings: {0}")]
        public void SslCertListing(string listing)
        {
            WriteEvent(4, listing);
        }

        [Event(5, Level = EventLevel.Warning, Message = "Listing of the SSL certificate bindings failed: {0}")]
        public void ListingSslCertFailed(string message)
        {
            WriteEvent(5, message);
        }

        [Event(6, Level = EventLevel.Warning, Message = "Checking of the URL '{0}' failed with error: {1}")]
        public void CheckingOfTheUrlFailedWithError(string uri, string message)
        {
            WriteEvent(6, uri, message);
        }

        [Event(7, Level = EventLevel.Informational, Message = "Browser is navigating to '{0}'.")]
        public void BrowserIsNavigatingTo(string uri)
        {
            WriteEvent(7, uri);
        }

        [Event(8, Level = EventLevel.Informational, Message = "Browser navigated to '{0}'.")]
        public void BrowserNavigatedTo(string uri)
        {
            WriteEvent(8, uri);
        }

        [Event(9, Level = EventLevel.Warning, Message = "Browser navigation failed: {0}")]
        public void BrowserNavigationFailed(string message)
        {
            WriteEvent(9, message);
        }

        [Event(10, Level = EventLevel.Warning, Message = "Download of '{0}' was cancelled.")]
        public void DownloadCancelled(string uri)
        {
            WriteEvent(10, uri);
        }

        [Event(11, Level = EventLevel.Informational, Message = "Refresh of the login screen was requested.")]
        public void RefreshOfLoginScreenRequested()
        {
            WriteEvent(11);
        }

        [Event(12, Level = EventLevel.Verbose, Message = "Browser called ShowKeyboard for element '{0}'.")]
        public void BrowserShowKeyboardCalled(string elementId)
        {
            WriteEvent(12, elementId);
        }

        [Event(13, Level = EventLevel.Informational, Message = "Browser called CloseApplication.")]
        public void ExitBrowserAppCalled()
        {
            WriteEvent(13);
        }

        [Event(14, Level = EventLevel.Verbose, Message = "Browser called MakeScreenshot.")]
        public void BrowserMakeScreenshotCalled()
        {
            WriteEvent(14);
        }

        [Event(15, Level = EventLevel.Informational, Message = "Exiting the application's fullscreen mode.")]
        public void ExitingApplicationFullscreenMode()
        {
            WriteEvent(15);
        }

        [Event(16, Level = EventLevel.Informational, Message = "Restoring the application's fullscreen mode.")]
        public void RestoringApplicationFullscreenMode()
        {
            WriteEvent(16);
        }

        [Event(17, Level = EventLevel.Verbose, Message = "Exiting the on-screen keyboard.")]
        public void ExitingOnscreenKeyboard()
        {
            WriteEvent(17);
        }

        [Event(18, Level = EventLevel.Verbose, Message = "Starting the TabTip keyboard '{0}'.")]
        public void StartingTabTipKeyboard(string path)
        {
            WriteEvent(18, path);
        }

        [Event(19, Level = EventLevel.Verbose, Message = "Handling key down '{0}' (pressed: {1}).")]
        public void HandlingKeyDown(string key, PressedKey pressedKeys)
        {
            WriteEvent(19, key, (int)pressedKeys);
        }

        [Event(20, Level = EventLevel.Verbose, Message = "Handling key up '{0}'.")]
        public void HandlingKeyUp(string key)
        {
            WriteEvent(20, key);
        }

        [Event(21, Level = EventLevel.Verbose, Message = "Ignoring key down '{0}' (pressed: {1}).")]
        public void IgnoringKeyDown(string key, PressedKey pressedKeys)
        {
            WriteEvent(21, key, (int)pressedKeys);
        }

        [Event(22, Level = EventLevel.Informational, Message = "Restart of the computer was requested.")]
        public void RestartOfTheComputerRequested()
        {
            WriteEvent(22);
        }

        [Event(23, Level = EventLevel.Warning, Message = "Restart of the computer failed.")]
        public void RestartOfTheComputerFailed()
        {
            WriteEvent(23);
        }

        [Event(24, Level = EventLevel.Error, Message = "Restart of the computer failed: {0}")]
        public void RestartOfTheComputerFailedWithException(string message)
        {
            WriteEvent(24, message);
        }

        [Event(25, Level = EventLevel.Informational, Message = "Restart of the application was requested.")]
        public void RestartOfTheApplicationRequested()
        {
            WriteEvent(25);
        }

        [Event(26, Level = EventLevel.Warning, Message = "Restart of the application failed.")]
        public void RestartOfTheApplicationFailed()
        {
            WriteEvent(26);
        }

        [Event(27, Level = EventLevel.Error, Message = "Restart of the application failed: {0}")]
        public void RestartOfTheApplicationFailedWithException(string message)
        {
            WriteEvent(27, message);
        }

        [Event(28, Level = EventLevel.Verbose, Message = "Forced refresh ignored.")]
        public void ForceRefreshIgnored()
        {
            WriteEvent(28);
        }

        [Event(29, Level = EventLevel.Informational, Message = "Forcing refresh from the shell after {0}.")]
        public void ForcingRefreshFromShell(string period)
        {
            WriteEvent(29, period);
        }

        [Event(30, Level = EventLevel.Informational, Message = "Stopping the shell for the auto-update.")]
        public void StopShellOnAutoUpdate()
        {
            WriteEvent(30);
        }

        [Event(31, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR trace: {2}")]
        public void SignalRTrace(int brandId, int customerId, string message)
        {
            WriteEvent(31, brandId, customerId, message);
        }

        [Event(32, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR connecting.")]
        public void SignalRConnecting(int brandId, int customerId)
        {
            WriteEvent(32, brandId, customerId);
        }

        [Event(33, Level = EventLevel.Warning, Message = "{0}/{1}: SignalR connection lost.")]
        public void SignalRConnectionLost(int brandId, int customerId)
        {
            WriteEvent(33, brandId, customerId);
        }

        [Event(34, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR health check handler started.")]
        public void SignalRHealthCheckHandlerStarted(int brandId, int customerId)
        {
            WriteEvent(34, brandId, customerId);
        }

        [Event(35, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR health check handler ended.")]
        public void SignalRHealthCheckHandlerEnded(int brandId, int customerId)
        {
            WriteEvent(35, brandId, customerId);
        }

        [Event(36, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR health check sending.")]
        public void SignalRHealthCheckSending(int brandId, int customerId)
        {
            WriteEvent(36, brandId, customerId);
        }

        [Event(37, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR health check succeeded.")]
        public void SignalRHealthCheckSucceeded(int brandId, int customerId)
        {
            WriteEvent(37, brandId, customerId);
        }

        [Event(38, Level = EventLevel.Warning, Message = "{0}/{1}: SignalR health check unsuccessful.")]
        public void SignalRHealthCheckUnsuccessful(int brandId, int customerId)
        {
            WriteEvent(38, brandId, customerId);
        }

        [Event(39, Level = EventLevel.Warning, Message = "{0}/{1}: SignalR health check failed {2} times: {3}")]
        public void SignalRHealthCheckFailed(int brandId, int customerId, int times, string message)
        {
            WriteEvent(39, brandId, customerId, times, message);
        }

        [Event(40, Level = EventLevel.Warning, Message = "{0}/{1}: SignalR connection failed: {2}")]
        public void SignalRConnectionFailed(int brandId, int customerId, string message)
        {
            WriteEvent(40, brandId, customerId, message);
        }

        [Event(41, Level = EventLevel.Warning, Message = "{0}/{1}: Slow SignalR connection of the update notifications detected.")]
        public void UpdateNotificationSignalRSlowConnectionDetected(int brandId, int customerId)
        {
            WriteEvent(41, brandId, customerId);
        }

        [Event(42, Level = EventLevel.Verbose, Message = "{0}/{1}: SignalR connection state changed from {2} to {3}.")]
        public void SignalRConnectionStateChanged(int brandId, int customerId, string oldState, string newState)
        {
            WriteEvent(42, brandId, customerId, oldState, newState);
        }
    }
}
