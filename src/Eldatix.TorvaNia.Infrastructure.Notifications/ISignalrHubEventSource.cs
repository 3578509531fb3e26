namespace Eldatix.TorvaNia.Domain.Services.EventSource
{
    /// <summary>
    /// SignalR trace events an event source writes, one a trace level.
    /// </summary>
    public interface ISignalrHubEventSource
    {
        void SignalRHubVerbose(string message);

        void SignalRHubInfo(string message);

        void SignalRHubWarn(string message);

        void SignalRHubError(string message);

        void SignalRHubCritical(string message);
    }
}
