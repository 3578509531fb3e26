/*
 * Common locations where shortcuts can be placed: desktop, startup and programs.
 */
namespace Eldatix.CD.Manager.Helpers
{
    internal enum ShortcutDestination
    {
        CommonDesktop,
        CommonStartup,
        CommonPrograms
    }
}
