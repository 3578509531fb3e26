// Stand-in for WiX DTF (Microsoft.Deployment.WindowsInstaller), not the real library.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Installer session handed to a custom action: its CustomActionData and its log. The real
    /// session wraps an MSI handle; this one is made from the data and logs to the console.
    /// </summary>
    public class Session
    {
        public Session(CustomActionData customActionData)
        {
            CustomActionData = customActionData ?? new CustomActionData();
        }

        public CustomActionData CustomActionData { get; }

        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }
    }
}
