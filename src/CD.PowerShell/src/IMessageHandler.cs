/*
 * Declares the callbacks that receive text messages with their severity and progress updates;
 * PowerShellExecutor implements them.
 */
namespace Eldatix.CD.PowerShell.Interfaces
{
    internal interface IMessageHandler
    {
        void OnMessage(MessageType type, string message);
        void OnProgress(ProgressData progressData);
    }
}
