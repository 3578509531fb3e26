namespace Eldatix.TorvaNia.Domain.Services.EventSource
{
    public interface ISignalrEventSource
    {
        void SignalrClientConnected();

        void SignalrClientDisconnected();

        void SignalrSynchronizationComplete();
    }
}
