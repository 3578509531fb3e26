/*
 * Severity categories that come with each message passed to the OnMessage callback.
 */
namespace Eldatix.CD.PowerShell
{
    public enum MessageType
    {
        Debug = 0,
        Verbose = 1,
        Information = 2,
        Warning = 3,
        Error = 4
    }
}
