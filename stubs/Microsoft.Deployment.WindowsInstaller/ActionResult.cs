// Stand-in for WiX DTF (Microsoft.Deployment.WindowsInstaller), not the real library.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        UserExit,
        Failure,
        Suspend,
        NotExecuted,
        SkipRemainingActions
    }
}
