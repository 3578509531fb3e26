using System.Runtime.InteropServices;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Native;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class SFIScriptCommands
    {
        readonly BrowserWindow _appWindow;

        public SFIScriptCommands(BrowserWindow appWindow)
        {
            _appWindow = appWindow;
        }

        public bool IsInExternalShell()
        {
            // Always reports true; nothing is checked.
            return true;
        }

        public void NavigateToLoginScreen()
        {
            ShellEventSource.Log.RefreshOfLoginScreenRequested();
            _appWindow.NavigateToLoginScreenAsync();
        }

        public void ShowKeyboard(string elementId)
        {
            ShellEventSource.Log.BrowserShowKeyboardCalled(elementId);
            // The element id is only logged; the keyboard is ensured the same way for any element.
            EnvironmentHelper.EnsureOnScreenKeyboard();
        }

        public void CloseApplication()
        {
            ShellEventSource.Log.ExitBrowserAppCalled();
            _appWindow.ExitApplication();
        }

        public string MakeScreenshot()
        {
            ShellEventSource.Log.BrowserMakeScreenshotCalled();
            return _appWindow.MakeScreenshot();
        }
    }
}
