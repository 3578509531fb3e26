/*
 * Declares a sink that takes message text pieces, each flagged with whether it ends a line, plus a
 * Flush call.
 */
namespace Eldatix.CD.PowerShell.Interfaces
{
    internal interface IMessageOutputter
    {
        void Add(string message, bool lineFinished);
        void Flush();
    }
}
